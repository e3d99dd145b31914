using System;
using System.Windows.Forms;

using dco = ValleLia.Entities;
using dcc = ValleLia.Commands;
using dcs = ValleLia.Shading;
using dcf = ValleLia.Application;
using dca = ValleLia.Primitives;
using dcd = ValleLia.Drawing;
using dcfc = ValleLia.Forms.Controls;
using dct = ValleLia.Tools;
using dm = ValleLia.Math;
using ValleLia.Entities.Architecture;
using g = ValleLia.Shading;
using ValleLia.Entities.Facility;
using System.Windows.Forms.VisualStyles;
using ValleLia.Entities;
using ValleLia.Shading;
using ValleLia.Commands.Parts;

namespace ValleLia.Commands.Facility
{
    public partial class PipingCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel,ValleLia.Forms.IMoveFocusByEnterKey
    {
        public event ValleLia.Forms.UserOperationEventHandler SingleModeChanged;

        public event EventHandler PartsSubSetConfigureButtonClick;

        public event EventHandler RefrigerantPipeSizeConfigureButtonClick;

        public event EventHandler PartsSubSetSelectedChanged;

        public event EventHandler SizeTextChanged;

        private void DisposeComponents()
        {
            System.ComponentModel.IContainer container = components;
            // components stays null when the designer never created a container, so there is
            // nothing to dispose.
            if (container != null)
            {
                container.Dispose();
            }
        }

        /// <summary>
        /// The three mode radio buttons share one CheckedChanged handler, so switching mode calls
        /// it twice: once for the button being cleared and once for the one being set. Layout stays
        /// suspended until every control is added.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PipingCreatePanel));
            this.size2Label = new System.Windows.Forms.Label();
            this.size1Label = new System.Windows.Forms.Label();
            this.partsSubSetLabel = new System.Windows.Forms.Label();
            this.autoRadioButton = new System.Windows.Forms.RadioButton();
            this.doubleRadioButton = new System.Windows.Forms.RadioButton();
            this.singleRadioButton = new System.Windows.Forms.RadioButton();
            this.partsSubSetConfigureButton = new ValleLia.Forms.Controls.FlatButton();
            this.size3Label = new System.Windows.Forms.Label();
            this.busductSettingButton = new ValleLia.Forms.Controls.FlatButton();
            this.sideCoverVectorComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.ductulatorButton = new ValleLia.Forms.Controls.FlatButton();
            this.size3ComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.spoitButton = new ValleLia.Forms.Controls.FlatButton();
            this.whChangeButton = new ValleLia.Forms.Controls.FlatButton();
            this.size1ComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.size2ComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.partsSubSetComboBox = new ValleLia.Commands.Facility.PartsSubsetTreeComboBox();
            this.reverseVerticalVectorCheckBox = new System.Windows.Forms.CheckBox();
            this.sizeCheckBox = new System.Windows.Forms.CheckBox();
            this.buttonAlignmentF3 = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignmentF0 = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignmentF1 = new ValleLia.Forms.Controls.FlatButton();
            this.comboBoxWithHeadlinePlanSubset = new ValleLia.Forms.Controls.ValueBox();
            this.sizeRefrigerantPipeComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.buttonElBeamNormal = new ValleLia.Forms.Controls.FlatButton();
            this.buttonElBeamMoreSimple = new ValleLia.Forms.Controls.FlatButton();
            this.buttonElBeamSimple = new ValleLia.Forms.Controls.FlatButton();
            this.labelElBeamDisplayLevel = new System.Windows.Forms.Label();
            this.checkBoxPurposeMark = new System.Windows.Forms.CheckBox();
            this.flatButtonCableSelect = new ValleLia.Forms.Controls.FlatButton();
            this.labelCable = new System.Windows.Forms.Label();
            this.flatButtonCableCalc = new ValleLia.Forms.Controls.FlatButton();
            this.wiringMaterialValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.wiringMaterialConfigureButton = new ValleLia.Forms.Controls.FlatButton();
            this.rackBothSidescheckBox = new System.Windows.Forms.CheckBox();
            this.sizeBusductComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxT16 = new System.Windows.Forms.CheckBox();
            this.whSelectButton = new ValleLia.Forms.Controls.FlatButton();
            this.rackCoverTypeComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.refrigerantPipeSizeflatButton = new ValleLia.Forms.Controls.FlatButton();
            this.flatComboBoxPipeOrDuct = new ValleLia.Forms.Controls.FlatComboBox();
            this.SuspendLayout();
            // 
            // size2Label
            // 
            resources.ApplyResources(this.size2Label, "size2Label");
            this.size2Label.Name = "size2Label";
            // 
            // size1Label
            // 
            resources.ApplyResources(this.size1Label, "size1Label");
            this.size1Label.Name = "size1Label";
            // 
            // partsSubSetLabel
            // 
            resources.ApplyResources(this.partsSubSetLabel, "partsSubSetLabel");
            this.partsSubSetLabel.Name = "partsSubSetLabel";
            // 
            // autoRadioButton
            // 
            resources.ApplyResources(this.autoRadioButton, "autoRadioButton");
            this.autoRadioButton.Name = "autoRadioButton";
            this.autoRadioButton.TabStop = true;
            this.autoRadioButton.UseVisualStyleBackColor = true;
            this.autoRadioButton.CheckedChanged += new System.EventHandler(this.SingleModeRadioButton_CheckedChanged);
            // 
            // doubleRadioButton
            // 
            resources.ApplyResources(this.doubleRadioButton, "doubleRadioButton");
            this.doubleRadioButton.Name = "doubleRadioButton";
            this.doubleRadioButton.TabStop = true;
            this.doubleRadioButton.UseVisualStyleBackColor = true;
            this.doubleRadioButton.CheckedChanged += new System.EventHandler(this.SingleModeRadioButton_CheckedChanged);
            // 
            // singleRadioButton
            // 
            resources.ApplyResources(this.singleRadioButton, "singleRadioButton");
            this.singleRadioButton.Name = "singleRadioButton";
            this.singleRadioButton.TabStop = true;
            this.singleRadioButton.UseVisualStyleBackColor = true;
            this.singleRadioButton.CheckedChanged += new System.EventHandler(this.SingleModeRadioButton_CheckedChanged);
            // 
            // partsSubSetConfigureButton
            // 
            resources.ApplyResources(this.partsSubSetConfigureButton, "partsSubSetConfigureButton");
            this.partsSubSetConfigureButton.ButtonImageKey = "Cmd.Facility.PartsSubSetConfigure";
            this.partsSubSetConfigureButton.FlatStyle = false;
            this.partsSubSetConfigureButton.Name = "partsSubSetConfigureButton";
            this.partsSubSetConfigureButton.ShowImage = true;
            this.partsSubSetConfigureButton.ShowText = false;
            this.partsSubSetConfigureButton.ButtonClick += new System.EventHandler(this.PartsSubSetConfigureButton_ButtonClick);
            // 
            // size3Label
            // 
            resources.ApplyResources(this.size3Label, "size3Label");
            this.size3Label.Name = "size3Label";
            // 
            // busductSettingButton
            // 
            resources.ApplyResources(this.busductSettingButton, "busductSettingButton");
            this.busductSettingButton.DropDownButton = true;
            this.busductSettingButton.FlatStyle = false;
            this.busductSettingButton.Name = "busductSettingButton";
            this.busductSettingButton.ShowText = false;
            this.busductSettingButton.ButtonClick += new System.EventHandler(this.BusductSettingButton_ButtonClick);
            // 
            // sideCoverVectorComboBox
            // 
            resources.ApplyResources(this.sideCoverVectorComboBox, "sideCoverVectorComboBox");
            this.sideCoverVectorComboBox.Name = "sideCoverVectorComboBox";
            this.sideCoverVectorComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // ductulatorButton
            // 
            resources.ApplyResources(this.ductulatorButton, "ductulatorButton");
            this.ductulatorButton.ButtonImageKey = "Ductulator";
            this.ductulatorButton.FlatStyle = false;
            this.ductulatorButton.Name = "ductulatorButton";
            this.ductulatorButton.ShowImage = true;
            this.ductulatorButton.ShowText = false;
            this.ductulatorButton.ButtonClick += new System.EventHandler(this.DuctulatorButton_ButtonClick);
            // 
            // size3ComboBox
            // 
            resources.ApplyResources(this.size3ComboBox, "size3ComboBox");
            this.size3ComboBox.DropDownMaximumHeight = 400;
            this.size3ComboBox.Name = "size3ComboBox";
            this.size3ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.size3ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Float;
            this.size3ComboBox.TextChanged += new System.EventHandler(this.Size3ComboBox_TextChanged);
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "SingleSelectPanel";
            // 
            // spoitButton
            // 
            resources.ApplyResources(this.spoitButton, "spoitButton");
            this.spoitButton.ButtonImageKey = "Dropper";
            this.spoitButton.FlatStyle = false;
            this.spoitButton.Name = "spoitButton";
            this.spoitButton.ShowImage = true;
            this.spoitButton.ShowText = false;
            this.spoitButton.ButtonClick += new System.EventHandler(this.SpoitButton_ButtonClick);
            // 
            // whChangeButton
            // 
            resources.ApplyResources(this.whChangeButton, "whChangeButton");
            this.whChangeButton.ButtonImageKey = "WHChange";
            this.whChangeButton.FlatStyle = false;
            this.whChangeButton.Name = "whChangeButton";
            this.whChangeButton.ShowImage = true;
            this.whChangeButton.ShowText = false;
            this.whChangeButton.ButtonClick += new System.EventHandler(this.WHChangeButton_ButtonClick);
            // 
            // size1ComboBox
            // 
            resources.ApplyResources(this.size1ComboBox, "size1ComboBox");
            this.size1ComboBox.DropDownMaximumHeight = 400;
            this.size1ComboBox.Name = "size1ComboBox";
            this.size1ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.size1ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Float;
            this.size1ComboBox.TextChanged += new System.EventHandler(this.Size1ComboBox_TextChanged);
            // 
            // size2ComboBox
            // 
            resources.ApplyResources(this.size2ComboBox, "size2ComboBox");
            this.size2ComboBox.DropDownMaximumHeight = 400;
            this.size2ComboBox.Name = "size2ComboBox";
            this.size2ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.size2ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Float;
            this.size2ComboBox.TextChanged += new System.EventHandler(this.Size2ComboBox_TextChanged);
            // 
            // partsSubSetComboBox
            // 
            resources.ApplyResources(this.partsSubSetComboBox, "partsSubSetComboBox");
            this.partsSubSetComboBox.Expand = true;
            this.partsSubSetComboBox.IsBusduct = false;
            this.partsSubSetComboBox.Name = "partsSubSetComboBox";
            this.partsSubSetComboBox.SelectedChanged += new System.EventHandler(this.PartsSubSetComboBox_SelectedIndexChanged);
            // 
            // reverseVerticalVectorCheckBox
            // 
            resources.ApplyResources(this.reverseVerticalVectorCheckBox, "reverseVerticalVectorCheckBox");
            this.reverseVerticalVectorCheckBox.Name = "reverseVerticalVectorCheckBox";
            this.reverseVerticalVectorCheckBox.UseVisualStyleBackColor = true;
            // 
            // sizeCheckBox
            // 
            resources.ApplyResources(this.sizeCheckBox, "sizeCheckBox");
            this.sizeCheckBox.Name = "sizeCheckBox";
            this.sizeCheckBox.UseVisualStyleBackColor = true;
            this.sizeCheckBox.CheckedChanged += new System.EventHandler(this.sizeCheckBox_CheckedChanged);
            // 
            // buttonAlignmentF3
            // 
            resources.ApplyResources(this.buttonAlignmentF3, "buttonAlignmentF3");
            this.buttonAlignmentF3.ButtonImageKey = "DuctFlange3";
            this.buttonAlignmentF3.Name = "buttonAlignmentF3";
            this.buttonAlignmentF3.ShowImage = true;
            this.buttonAlignmentF3.ShowText = false;
            this.buttonAlignmentF3.ButtonClick += new System.EventHandler(this.buttonAlignmentF3_ButtonClick);
            // 
            // buttonAlignmentF0
            // 
            resources.ApplyResources(this.buttonAlignmentF0, "buttonAlignmentF0");
            this.buttonAlignmentF0.ButtonImageKey = "DuctFlange0";
            this.buttonAlignmentF0.Name = "buttonAlignmentF0";
            this.buttonAlignmentF0.ShowImage = true;
            this.buttonAlignmentF0.ShowText = false;
            this.buttonAlignmentF0.ButtonClick += new System.EventHandler(this.buttonAlignmentF0_ButtonClick);
            // 
            // buttonAlignmentF1
            // 
            resources.ApplyResources(this.buttonAlignmentF1, "buttonAlignmentF1");
            this.buttonAlignmentF1.ButtonImageKey = "DuctFlange1";
            this.buttonAlignmentF1.Name = "buttonAlignmentF1";
            this.buttonAlignmentF1.ShowImage = true;
            this.buttonAlignmentF1.ShowText = false;
            this.buttonAlignmentF1.ButtonClick += new System.EventHandler(this.buttonAlignmentF1_ButtonClick);
            // 
            // comboBoxWithHeadlinePlanSubset
            // 
            resources.ApplyResources(this.comboBoxWithHeadlinePlanSubset, "comboBoxWithHeadlinePlanSubset");
            this.comboBoxWithHeadlinePlanSubset.Name = "comboBoxWithHeadlinePlanSubset";
            this.comboBoxWithHeadlinePlanSubset.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadlinePlanSubset.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlinePlanSubset_SelectedIndexChanged);
            // 
            // sizeRefrigerantPipeComboBox
            // 
            resources.ApplyResources(this.sizeRefrigerantPipeComboBox, "sizeRefrigerantPipeComboBox");
            this.sizeRefrigerantPipeComboBox.DropDownMaximumHeight = 400;
            this.sizeRefrigerantPipeComboBox.Name = "sizeRefrigerantPipeComboBox";
            this.sizeRefrigerantPipeComboBox.OwnerDrawItem = true;
            this.sizeRefrigerantPipeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.sizeRefrigerantPipeComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Float;
            this.sizeRefrigerantPipeComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.sizeRefrigerantPipeComboBox_DrawItem);
            this.sizeRefrigerantPipeComboBox.DropDownClosed += new System.EventHandler(this.sizeRefrigerantPipeComboBox_DropDownClosed);
            this.sizeRefrigerantPipeComboBox.DropDown += new System.EventHandler(this.sizeRefrigerantPipeComboBox_DropDown);
            this.sizeRefrigerantPipeComboBox.SelectedIndexChanged += new System.EventHandler(this.sizeRefrigerantPipeComboBox_SelectedIndexChanged);
            // 
            // buttonElBeamNormal
            // 
            resources.ApplyResources(this.buttonElBeamNormal, "buttonElBeamNormal");
            this.buttonElBeamNormal.ButtonImageKey = "ElBeamNormal";
            this.buttonElBeamNormal.Name = "buttonElBeamNormal";
            this.buttonElBeamNormal.ShowImage = true;
            this.buttonElBeamNormal.ShowText = false;
            this.buttonElBeamNormal.ButtonClick += new System.EventHandler(this.ButtonElBeamNormal_ButtonClick);
            // 
            // buttonElBeamMoreSimple
            // 
            resources.ApplyResources(this.buttonElBeamMoreSimple, "buttonElBeamMoreSimple");
            this.buttonElBeamMoreSimple.ButtonImageKey = "ElBeamMoreSimple";
            this.buttonElBeamMoreSimple.Name = "buttonElBeamMoreSimple";
            this.buttonElBeamMoreSimple.ShowImage = true;
            this.buttonElBeamMoreSimple.ShowText = false;
            this.buttonElBeamMoreSimple.ButtonClick += new System.EventHandler(this.ButtonElBeamMoreSimple_ButtonClick);
            // 
            // buttonElBeamSimple
            // 
            resources.ApplyResources(this.buttonElBeamSimple, "buttonElBeamSimple");
            this.buttonElBeamSimple.ButtonImageKey = "ElBeamSimple";
            this.buttonElBeamSimple.Name = "buttonElBeamSimple";
            this.buttonElBeamSimple.ShowImage = true;
            this.buttonElBeamSimple.ShowText = false;
            this.buttonElBeamSimple.ButtonClick += new System.EventHandler(this.ButtonElBeamSimple_ButtonClick);
            // 
            // labelElBeamDisplayLevel
            // 
            resources.ApplyResources(this.labelElBeamDisplayLevel, "labelElBeamDisplayLevel");
            this.labelElBeamDisplayLevel.Name = "labelElBeamDisplayLevel";
            // 
            // checkBoxPurposeMark
            // 
            resources.ApplyResources(this.checkBoxPurposeMark, "checkBoxPurposeMark");
            this.checkBoxPurposeMark.Name = "checkBoxPurposeMark";
            this.checkBoxPurposeMark.UseVisualStyleBackColor = true;
            this.checkBoxPurposeMark.CheckedChanged += new System.EventHandler(this.checkBoxPurposeMark_CheckedChanged);
            // 
            // flatButtonCableSelect
            // 
            resources.ApplyResources(this.flatButtonCableSelect, "flatButtonCableSelect");
            this.flatButtonCableSelect.FlatStyle = false;
            this.flatButtonCableSelect.Name = "flatButtonCableSelect";
            this.flatButtonCableSelect.ButtonClick += new System.EventHandler(this.flatButtonCableSelect_ButtonClick);
            // 
            // labelCable
            // 
            resources.ApplyResources(this.labelCable, "labelCable");
            this.labelCable.Name = "labelCable";
            // 
            // flatButtonCableCalc
            // 
            resources.ApplyResources(this.flatButtonCableCalc, "flatButtonCableCalc");
            this.flatButtonCableCalc.FlatStyle = false;
            this.flatButtonCableCalc.Name = "flatButtonCableCalc";
            this.flatButtonCableCalc.ButtonClick += new System.EventHandler(this.flatButtonCableCalc_ButtonClick);
            // 
            // wiringMaterialValueBox
            // 
            resources.ApplyResources(this.wiringMaterialValueBox, "wiringMaterialValueBox");
            this.wiringMaterialValueBox.DropDownMaximumHeight = 400;
            this.wiringMaterialValueBox.Name = "wiringMaterialValueBox";
            this.wiringMaterialValueBox.OwnerDrawItem = true;
            this.wiringMaterialValueBox.OwnerDrawTitle = true;
            this.wiringMaterialValueBox.OwnerDropDown = true;
            this.wiringMaterialValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.wiringMaterialValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.wiringMaterialValueBox_DrawItem);
            this.wiringMaterialValueBox.DrawTitle += new System.Windows.Forms.DrawItemEventHandler(this.wiringMaterialValueBox_DrawTitle);
            this.wiringMaterialValueBox.DropDown += new System.EventHandler(this.wiringMaterialValueBox_DropDown);
            this.wiringMaterialValueBox.SelectedIndexChanged += new System.EventHandler(this.wiringMaterialValueBox_SelectedIndexChanged);
            // 
            // wiringMaterialConfigureButton
            // 
            resources.ApplyResources(this.wiringMaterialConfigureButton, "wiringMaterialConfigureButton");
            this.wiringMaterialConfigureButton.ButtonImageKey = "Cmd.Electric.WiringMaterialConfigure";
            this.wiringMaterialConfigureButton.FlatStyle = false;
            this.wiringMaterialConfigureButton.Name = "wiringMaterialConfigureButton";
            this.wiringMaterialConfigureButton.ShowImage = true;
            this.wiringMaterialConfigureButton.ShowText = false;
            this.wiringMaterialConfigureButton.ButtonClick += new System.EventHandler(this.WiringMaterialConfigureButton_ButtonClick);
            // 
            // rackBothSidescheckBox
            // 
            resources.ApplyResources(this.rackBothSidescheckBox, "rackBothSidescheckBox");
            this.rackBothSidescheckBox.Name = "rackBothSidescheckBox";
            this.rackBothSidescheckBox.UseVisualStyleBackColor = true;
            this.rackBothSidescheckBox.CheckedChanged += new System.EventHandler(this.rackBothSidescheckBox_CheckedChanged);
            // 
            // sizeBusductComboBox
            // 
            resources.ApplyResources(this.sizeBusductComboBox, "sizeBusductComboBox");
            this.sizeBusductComboBox.Name = "sizeBusductComboBox";
            this.sizeBusductComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.sizeBusductComboBox.SelectedIndexChanged += new System.EventHandler(this.sizeBusductComboBox_SelectedIndexChanged);
            // 
            // checkBoxT16
            // 
            resources.ApplyResources(this.checkBoxT16, "checkBoxT16");
            this.checkBoxT16.Name = "checkBoxT16";
            this.checkBoxT16.UseVisualStyleBackColor = true;
            this.checkBoxT16.CheckedChanged += new System.EventHandler(this.checkBoxT16_CheckedChanged);
            // 
            // whSelectButton
            // 
            resources.ApplyResources(this.whSelectButton, "whSelectButton");
            this.whSelectButton.ButtonImageKey = "WSelectBusduct";
            this.whSelectButton.FlatStyle = false;
            this.whSelectButton.Name = "whSelectButton";
            this.whSelectButton.ShowImage = true;
            this.whSelectButton.ShowText = false;
            this.whSelectButton.ButtonClick += new System.EventHandler(this.whSelectButton_ButtonClick);
            // 
            // rackCoverTypeComboBox
            // 
            resources.ApplyResources(this.rackCoverTypeComboBox, "rackCoverTypeComboBox");
            this.rackCoverTypeComboBox.Name = "rackCoverTypeComboBox";
            this.rackCoverTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.rackCoverTypeComboBox.Visible = false; // shown for racks only (SetElectricMaterial); the view's .resx is not in the tree
            // 
            // refrigerantPipeSizeflatButton
            // 
            resources.ApplyResources(this.refrigerantPipeSizeflatButton, "refrigerantPipeSizeflatButton");
            this.refrigerantPipeSizeflatButton.FlatStyle = false;
            this.refrigerantPipeSizeflatButton.Name = "refrigerantPipeSizeflatButton";
            this.refrigerantPipeSizeflatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
            this.refrigerantPipeSizeflatButton.ButtonClick += new System.EventHandler(this.refrigerantPipeSizeflatButton_ButtonClick);
            // 
            // flatComboBoxPipeOrDuct
            // 
            resources.ApplyResources(this.flatComboBoxPipeOrDuct, "flatComboBoxPipeOrDuct");
            this.flatComboBoxPipeOrDuct.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.NoTextBox;
            this.flatComboBoxPipeOrDuct.FlatStyle = false;
            this.flatComboBoxPipeOrDuct.ItemImageKeyArray = new string[] {
        "OnDivide",
        "OnExtend"};
            this.flatComboBoxPipeOrDuct.ItemWidth = 60;
            this.flatComboBoxPipeOrDuct.LargeImage = true;
            this.flatComboBoxPipeOrDuct.Name = "flatComboBoxPipeOrDuct";
            this.flatComboBoxPipeOrDuct.ShowImage = true;
            this.flatComboBoxPipeOrDuct.Vertical = true;
            this.flatComboBoxPipeOrDuct.SelectedChanged += new System.EventHandler(this.FlatComboBoxPipeOrDuct_SelectedChanged);
            // 
            // PipingCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.flatComboBoxPipeOrDuct);
            this.Controls.Add(this.refrigerantPipeSizeflatButton);
            this.Controls.Add(this.rackCoverTypeComboBox);
            this.Controls.Add(this.whSelectButton);
            this.Controls.Add(this.checkBoxT16);
            this.Controls.Add(this.sizeBusductComboBox);
            this.Controls.Add(this.rackBothSidescheckBox);
            this.Controls.Add(this.wiringMaterialConfigureButton);
            this.Controls.Add(this.wiringMaterialValueBox);
            this.Controls.Add(this.flatButtonCableCalc);
            this.Controls.Add(this.labelCable);
            this.Controls.Add(this.flatButtonCableSelect);
            this.Controls.Add(this.sideCoverVectorComboBox);
            this.Controls.Add(this.checkBoxPurposeMark);
            this.Controls.Add(this.buttonElBeamNormal);
            this.Controls.Add(this.buttonElBeamMoreSimple);
            this.Controls.Add(this.buttonElBeamSimple);
            this.Controls.Add(this.sizeRefrigerantPipeComboBox);
            this.Controls.Add(this.comboBoxWithHeadlinePlanSubset);
            this.Controls.Add(this.buttonAlignmentF3);
            this.Controls.Add(this.buttonAlignmentF0);
            this.Controls.Add(this.buttonAlignmentF1);
            this.Controls.Add(this.sizeCheckBox);
            this.Controls.Add(this.reverseVerticalVectorCheckBox);
            this.Controls.Add(this.busductSettingButton);
            this.Controls.Add(this.ductulatorButton);
            this.Controls.Add(this.size3Label);
            this.Controls.Add(this.size3ComboBox);
            this.Controls.Add(this.partsSubSetLabel);
            this.Controls.Add(this.helpIcon1);
            this.Controls.Add(this.doubleRadioButton);
            this.Controls.Add(this.singleRadioButton);
            this.Controls.Add(this.partsSubSetConfigureButton);
            this.Controls.Add(this.spoitButton);
            this.Controls.Add(this.whChangeButton);
            this.Controls.Add(this.size1ComboBox);
            this.Controls.Add(this.size2Label);
            this.Controls.Add(this.size2ComboBox);
            this.Controls.Add(this.size1Label);
            this.Controls.Add(this.partsSubSetComboBox);
            this.Controls.Add(this.autoRadioButton);
            this.Controls.Add(this.labelElBeamDisplayLevel);
            this.Name = "PipingCreatePanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
