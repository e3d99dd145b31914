/*
 * Builds the panel's nested controls, taking text and layout from resources and wiring input
 * events to handlers.
 */
using ValleLia.Commands.Parts;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
    public partial class PipingCreateContextPanel2 : UserControl, IMoveFocusByEnterKey
    {
		/// <summary>
		/// Layout stays suspended while children are added, then resumes so positions are computed
		/// once.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PipingCreateContextPanel2));
			this.baseFloorComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.heightComboBox = new ValleLia.Forms.Controls.HeightComboBox();
			this.size1ComboBox = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			this.size2Label = new System.Windows.Forms.Label();
			this.size2ComboBox = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			this.size1Label = new System.Windows.Forms.Label();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.reverseCheckBox = new System.Windows.Forms.CheckBox();
			this.panel5 = new System.Windows.Forms.Panel();
			this.cardboardBoxHeightLabel = new System.Windows.Forms.Label();
			this.cardboardBoxWidthLabel = new System.Windows.Forms.Label();
			this.cardboardBoxWidthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.cardboardBoxHeightTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.cardboardRectBranchLengthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.cardboardRectScurveLengthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.cardboardRectHopperLengthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.cardboardRectElbowCurvatureTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.flatButton2 = new ValleLia.Forms.Controls.FlatButton();
			this.flatButton1 = new ValleLia.Forms.Controls.FlatButton();
			this.noPartsLabel = new System.Windows.Forms.Label();
			this.typeListBox = new Forms.Controls.WheelableListBox();
			this.alignmentPanel = new System.Windows.Forms.Panel();
			this.leftAlignmentRadioButton = new System.Windows.Forms.RadioButton();
			this.rightAlignmentRadioButton = new System.Windows.Forms.RadioButton();
			this.middleAlignmentRadioButton = new System.Windows.Forms.RadioButton();
			this.canvasPanel = new System.Windows.Forms.Panel();
			this.canvasLengthTextBoxWithHeadline = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.canvasCheckBox = new System.Windows.Forms.CheckBox();
			this.elbowCurvatureTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.circleHopperLengthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.silentElbowCurvatureTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.scurve2LengthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.circleElbowCurvatureTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.branch2LengthCXTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.hopperPanel = new System.Windows.Forms.Panel();
			this.hopperLengthModeRadioButton = new System.Windows.Forms.RadioButton();
			this.hopperLengthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.hopperAngleModeRadioButton = new System.Windows.Forms.RadioButton();
			this.hopperAngleComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.branch2LengthCYTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.bumpHopperPanel = new System.Windows.Forms.Panel();
			this.bumpHopperLengthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.bumpHopperTumorTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.branch2LengthYTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.offsetLengthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.scurveLengthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.vflatButton3 = new ValleLia.Forms.Controls.FlatButton();
			this.vflatButton2 = new ValleLia.Forms.Controls.FlatButton();
			this.vflatButton1 = new ValleLia.Forms.Controls.FlatButton();
			this.helpIcon = new ValleLia.Forms.Controls.HelpIcon();
			this.slopeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.bendComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.divisionComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.layerLabel = new System.Windows.Forms.Label();
			this.partsSubSetLabel = new System.Windows.Forms.Label();
			this.partsSubSetComboBox = new ValleLia.Forms.Controls.ObjectTreeComboBox();
			this.layerComboBox = new LayerComboBox();
			this.ductulatorButton = new ValleLia.Forms.Controls.FlatButton();
			this.whChangeButton = new ValleLia.Forms.Controls.FlatButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.intervalComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.checkBoxPurposeMark = new System.Windows.Forms.CheckBox();
			this.flatButtonDown = new ValleLia.Forms.Controls.FlatButton();
			this.textBoxWithUnitPitch = new ValleLia.Forms.Controls.TextBoxWithUnit();
			this.flatButtonUpper = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonDn = new ValleLia.Forms.Controls.FlatButton();
			this.sizeCheckBox = new System.Windows.Forms.CheckBox();
			this.flatButtonUp = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonSameHeight = new ValleLia.Forms.Controls.FlatButton();
			this.sizeBusductComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.whSelectButton = new ValleLia.Forms.Controls.FlatButton();
			this.panel4 = new System.Windows.Forms.Panel();
			this.offSetHeightTextBoxWithHeadline = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.helpIcon3 = new ValleLia.Forms.Controls.HelpIcon();
			this.label1 = new System.Windows.Forms.Label();
			this.offSetHeightFlatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.comboBoxBaseFloorNameOnDesign = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxKubun = new ValleLia.Forms.Controls.FlatComboBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.noConnectCheckBox = new System.Windows.Forms.CheckBox();
			this.helpIcon2 = new ValleLia.Forms.Controls.HelpIcon();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.routeBaseCheckBox = new System.Windows.Forms.CheckBox();
			this.comboBoxWithHeadlinePlanSubset = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.panel2 = new System.Windows.Forms.Panel();
			this.flatButtonElCalc = new ValleLia.Forms.Controls.FlatButton();
			this.checkBoxT16 = new System.Windows.Forms.CheckBox();
			this.rackCoverTypeComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.wiringMaterialValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.panel6 = new System.Windows.Forms.Panel();
			this.flowReverseCheckBox = new System.Windows.Forms.CheckBox();
			this.insulationDisplayCheckBox = new System.Windows.Forms.CheckBox();
			this.insulationThicknessValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.insulationTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.insulationCheckBox = new System.Windows.Forms.CheckBox();
			this.flowDisplayCheckBox = new System.Windows.Forms.CheckBox();
			this.tabControl.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.panel5.SuspendLayout();
			this.alignmentPanel.SuspendLayout();
			this.canvasPanel.SuspendLayout();
			this.hopperPanel.SuspendLayout();
			this.bumpHopperPanel.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel4.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel6.SuspendLayout();
			this.SuspendLayout();
			// 
			// baseFloorComboBox
			// 
			resources.ApplyResources(this.baseFloorComboBox, "baseFloorComboBox");
			this.baseFloorComboBox.ItemImageKeyArray = new string[0];
			this.baseFloorComboBox.ItemWidth = 60;
			this.baseFloorComboBox.Name = "baseFloorComboBox";
			this.baseFloorComboBox.SelectedChanged += new System.EventHandler(this.BaseFloorComboBox_SelectedChanged);
			// 
			// heightComboBox
			// 
			resources.ApplyResources(this.heightComboBox, "heightComboBox");
			this.heightComboBox.Name = "heightComboBox";
			this.heightComboBox.UseConnectHeight = true;
			this.heightComboBox.VerticalAlignmentChanged += new System.EventHandler(this.HeightComboBox_VerticalAlignmentChanged);
			this.heightComboBox.TextChanged += new System.EventHandler(this.HeightComboBox_TextChanged);
			// 
			// size1ComboBox
			// 
			resources.ApplyResources(this.size1ComboBox, "size1ComboBox");
			this.size1ComboBox.BoxOnly = true;
			this.size1ComboBox.DropDownHeight = 400;
			this.size1ComboBox.DropDownMaximumHeight = 400;
			this.size1ComboBox.MaxLength = 23;
			this.size1ComboBox.Name = "size1ComboBox";
			this.size1ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.EditableDropDownList;
			this.size1ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.size1ComboBox.TextChanged += new System.EventHandler(this.Size1ComboBox_TextChanged);
			// 
			// size2Label
			// 
			resources.ApplyResources(this.size2Label, "size2Label");
			this.size2Label.Name = "size2Label";
			// 
			// size2ComboBox
			// 
			resources.ApplyResources(this.size2ComboBox, "size2ComboBox");
			this.size2ComboBox.BoxOnly = true;
			this.size2ComboBox.DropDownHeight = 400;
			this.size2ComboBox.DropDownMaximumHeight = 400;
			this.size2ComboBox.MaxLength = 23;
			this.size2ComboBox.Name = "size2ComboBox";
			this.size2ComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.EditableDropDownList;
			this.size2ComboBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.size2ComboBox.TextChanged += new System.EventHandler(this.Size2ComboBox_TextChanged);
			// 
			// size1Label
			// 
			resources.ApplyResources(this.size1Label, "size1Label");
			this.size1Label.Name = "size1Label";
			// 
			// tabControl
			// 
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Controls.Add(this.tabPage1);
			this.tabControl.Controls.Add(this.tabPage2);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Controls.Add(this.reverseCheckBox);
			this.tabPage1.Controls.Add(this.panel5);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// reverseCheckBox
			// 
			resources.ApplyResources(this.reverseCheckBox, "reverseCheckBox");
			this.reverseCheckBox.Name = "reverseCheckBox";
			this.reverseCheckBox.UseVisualStyleBackColor = true;
			this.reverseCheckBox.CheckedChanged += new System.EventHandler(this.ReverseCheckBox_CheckedChanged);
			// 
			// panel5
			// 
			resources.ApplyResources(this.panel5, "panel5");
			this.panel5.Controls.Add(this.cardboardBoxHeightLabel);
			this.panel5.Controls.Add(this.cardboardBoxWidthLabel);
			this.panel5.Controls.Add(this.cardboardBoxWidthTextBox);
			this.panel5.Controls.Add(this.cardboardBoxHeightTextBox);
			this.panel5.Controls.Add(this.cardboardRectBranchLengthTextBox);
			this.panel5.Controls.Add(this.cardboardRectScurveLengthTextBox);
			this.panel5.Controls.Add(this.cardboardRectHopperLengthTextBox);
			this.panel5.Controls.Add(this.cardboardRectElbowCurvatureTextBox);
			this.panel5.Controls.Add(this.flatButton2);
			this.panel5.Controls.Add(this.flatButton1);
			this.panel5.Controls.Add(this.noPartsLabel);
			this.panel5.Controls.Add(this.typeListBox);
			this.panel5.Controls.Add(this.alignmentPanel);
			this.panel5.Controls.Add(this.canvasPanel);
			this.panel5.Controls.Add(this.elbowCurvatureTextBox);
			this.panel5.Controls.Add(this.circleHopperLengthTextBox);
			this.panel5.Controls.Add(this.silentElbowCurvatureTextBox);
			this.panel5.Controls.Add(this.scurve2LengthTextBox);
			this.panel5.Controls.Add(this.circleElbowCurvatureTextBox);
			this.panel5.Controls.Add(this.branch2LengthCXTextBox);
			this.panel5.Controls.Add(this.hopperPanel);
			this.panel5.Controls.Add(this.branch2LengthCYTextBox);
			this.panel5.Controls.Add(this.bumpHopperPanel);
			this.panel5.Controls.Add(this.branch2LengthYTextBox);
			this.panel5.Controls.Add(this.offsetLengthTextBox);
			this.panel5.Controls.Add(this.scurveLengthTextBox);
			this.panel5.Name = "panel5";
			// 
			// cardboardBoxHeightLabel
			// 
			resources.ApplyResources(this.cardboardBoxHeightLabel, "cardboardBoxHeightLabel");
			this.cardboardBoxHeightLabel.Name = "cardboardBoxHeightLabel";
			// 
			// cardboardBoxWidthLabel
			// 
			resources.ApplyResources(this.cardboardBoxWidthLabel, "cardboardBoxWidthLabel");
			this.cardboardBoxWidthLabel.Name = "cardboardBoxWidthLabel";
			// 
			// cardboardBoxWidthTextBox
			// 
			resources.ApplyResources(this.cardboardBoxWidthTextBox, "cardboardBoxWidthTextBox");
			this.cardboardBoxWidthTextBox.MaxLength = 23;
			this.cardboardBoxWidthTextBox.Name = "cardboardBoxWidthTextBox";
			this.cardboardBoxWidthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.cardboardBoxWidthTextBox.TextChanged += new System.EventHandler(this.cardboardBoxWidthTextBox_TextChanged);
			// 
			// cardboardBoxHeightTextBox
			// 
			resources.ApplyResources(this.cardboardBoxHeightTextBox, "cardboardBoxHeightTextBox");
			this.cardboardBoxHeightTextBox.MaxLength = 23;
			this.cardboardBoxHeightTextBox.Name = "cardboardBoxHeightTextBox";
			this.cardboardBoxHeightTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.cardboardBoxHeightTextBox.TextChanged += new System.EventHandler(this.cardboardBoxHeightTextBox_TextChanged);
			// 
			// cardboardRectBranchLengthTextBox
			// 
			resources.ApplyResources(this.cardboardRectBranchLengthTextBox, "cardboardRectBranchLengthTextBox");
			this.cardboardRectBranchLengthTextBox.MaxLength = 23;
			this.cardboardRectBranchLengthTextBox.Name = "cardboardRectBranchLengthTextBox";
			this.cardboardRectBranchLengthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.cardboardRectBranchLengthTextBox.TextChanged += new System.EventHandler(this.cardboardRectBranchLengthTextBox_TextChanged);
			// 
			// cardboardRectScurveLengthTextBox
			// 
			resources.ApplyResources(this.cardboardRectScurveLengthTextBox, "cardboardRectScurveLengthTextBox");
			this.cardboardRectScurveLengthTextBox.MaxLength = 23;
			this.cardboardRectScurveLengthTextBox.Name = "cardboardRectScurveLengthTextBox";
			this.cardboardRectScurveLengthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.cardboardRectScurveLengthTextBox.TextChanged += new System.EventHandler(this.cardboardRectScurveLengthTextBox_TextChanged);
			// 
			// cardboardRectHopperLengthTextBox
			// 
			resources.ApplyResources(this.cardboardRectHopperLengthTextBox, "cardboardRectHopperLengthTextBox");
			this.cardboardRectHopperLengthTextBox.MaxLength = 23;
			this.cardboardRectHopperLengthTextBox.Name = "cardboardRectHopperLengthTextBox";
			this.cardboardRectHopperLengthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.cardboardRectHopperLengthTextBox.TextChanged += new System.EventHandler(this.cardboardRectHopperLengthTextBox_TextChanged);
			// 
			// cardboardRectElbowCurvatureTextBox
			// 
			resources.ApplyResources(this.cardboardRectElbowCurvatureTextBox, "cardboardRectElbowCurvatureTextBox");
			this.cardboardRectElbowCurvatureTextBox.MaxLength = 23;
			this.cardboardRectElbowCurvatureTextBox.Name = "cardboardRectElbowCurvatureTextBox";
			this.cardboardRectElbowCurvatureTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.cardboardRectElbowCurvatureTextBox.TextChanged += new System.EventHandler(this.cardboardRectElbowCurvatureTextBox_TextChanged);
			// 
			// flatButton2
			// 
			resources.ApplyResources(this.flatButton2, "flatButton2");
			this.flatButton2.FlatStyle = false;
			this.flatButton2.LargeImage = true;
			this.flatButton2.Name = "flatButton2";
			this.flatButton2.ShowImage = true;
			this.flatButton2.ShowText = false;
			this.flatButton2.ButtonClick += new System.EventHandler(this.flatButton2_ButtonClick);
			// 
			// flatButton1
			// 
			resources.ApplyResources(this.flatButton1, "flatButton1");
			this.flatButton1.FlatStyle = false;
			this.flatButton1.LargeImage = true;
			this.flatButton1.Name = "flatButton1";
			this.flatButton1.ShowImage = true;
			this.flatButton1.ShowText = false;
			this.flatButton1.ButtonClick += new System.EventHandler(this.flatButton1_ButtonClick);
			// 
			// noPartsLabel
			// 
			resources.ApplyResources(this.noPartsLabel, "noPartsLabel");
			this.noPartsLabel.Name = "noPartsLabel";
			// 
			// typeListBox
			// 
			resources.ApplyResources(this.typeListBox, "typeListBox");
			this.typeListBox.Name = "typeListBox";
			this.typeListBox.ShowPin = true;
			this.typeListBox.HilightChanged += new System.EventHandler(this.TypeListBox_HilightChanged);
			this.typeListBox.SelectedIndexChanged += new System.EventHandler(this.TypeListBox_SelectedIndexChanged);
			// 
			// alignmentPanel
			// 
			resources.ApplyResources(this.alignmentPanel, "alignmentPanel");
			this.alignmentPanel.Controls.Add(this.leftAlignmentRadioButton);
			this.alignmentPanel.Controls.Add(this.rightAlignmentRadioButton);
			this.alignmentPanel.Controls.Add(this.middleAlignmentRadioButton);
			this.alignmentPanel.Name = "alignmentPanel";
			// 
			// leftAlignmentRadioButton
			// 
			resources.ApplyResources(this.leftAlignmentRadioButton, "leftAlignmentRadioButton");
			this.leftAlignmentRadioButton.Name = "leftAlignmentRadioButton";
			this.leftAlignmentRadioButton.TabStop = true;
			this.leftAlignmentRadioButton.UseVisualStyleBackColor = true;
			this.leftAlignmentRadioButton.CheckedChanged += new System.EventHandler(this.AlignmentRadioButton_CheckedChanged);
			// 
			// rightAlignmentRadioButton
			// 
			resources.ApplyResources(this.rightAlignmentRadioButton, "rightAlignmentRadioButton");
			this.rightAlignmentRadioButton.Name = "rightAlignmentRadioButton";
			this.rightAlignmentRadioButton.TabStop = true;
			this.rightAlignmentRadioButton.UseVisualStyleBackColor = true;
			this.rightAlignmentRadioButton.CheckedChanged += new System.EventHandler(this.AlignmentRadioButton_CheckedChanged);
			// 
			// middleAlignmentRadioButton
			// 
			resources.ApplyResources(this.middleAlignmentRadioButton, "middleAlignmentRadioButton");
			this.middleAlignmentRadioButton.Name = "middleAlignmentRadioButton";
			this.middleAlignmentRadioButton.TabStop = true;
			this.middleAlignmentRadioButton.UseVisualStyleBackColor = true;
			this.middleAlignmentRadioButton.CheckedChanged += new System.EventHandler(this.AlignmentRadioButton_CheckedChanged);
			// 
			// canvasPanel
			// 
			resources.ApplyResources(this.canvasPanel, "canvasPanel");
			this.canvasPanel.Controls.Add(this.canvasLengthTextBoxWithHeadline);
			this.canvasPanel.Controls.Add(this.canvasCheckBox);
			this.canvasPanel.Name = "canvasPanel";
			// 
			// canvasLengthTextBoxWithHeadline
			// 
			resources.ApplyResources(this.canvasLengthTextBoxWithHeadline, "canvasLengthTextBoxWithHeadline");
			this.canvasLengthTextBoxWithHeadline.MaxLength = 23;
			this.canvasLengthTextBoxWithHeadline.Name = "canvasLengthTextBoxWithHeadline";
			this.canvasLengthTextBoxWithHeadline.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.canvasLengthTextBoxWithHeadline.TextChanged += new System.EventHandler(this.canvasLengthTextBoxWithHeadline_TextChanged);
			// 
			// canvasCheckBox
			// 
			resources.ApplyResources(this.canvasCheckBox, "canvasCheckBox");
			this.canvasCheckBox.Name = "canvasCheckBox";
			this.canvasCheckBox.UseVisualStyleBackColor = true;
			this.canvasCheckBox.CheckedChanged += new System.EventHandler(this.canvasCheckBox_CheckedChanged);
			// 
			// elbowCurvatureTextBox
			// 
			resources.ApplyResources(this.elbowCurvatureTextBox, "elbowCurvatureTextBox");
			this.elbowCurvatureTextBox.MaxLength = 23;
			this.elbowCurvatureTextBox.Name = "elbowCurvatureTextBox";
			this.elbowCurvatureTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.elbowCurvatureTextBox.TextChanged += new System.EventHandler(this.ElbowCurvatureTextBox_TextChanged);
			// 
			// circleHopperLengthTextBox
			// 
			resources.ApplyResources(this.circleHopperLengthTextBox, "circleHopperLengthTextBox");
			this.circleHopperLengthTextBox.MaxLength = 23;
			this.circleHopperLengthTextBox.Name = "circleHopperLengthTextBox";
			this.circleHopperLengthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.circleHopperLengthTextBox.TextChanged += new System.EventHandler(this.circleHopperLengthTextBox_TextChanged);
			// 
			// silentElbowCurvatureTextBox
			// 
			resources.ApplyResources(this.silentElbowCurvatureTextBox, "silentElbowCurvatureTextBox");
			this.silentElbowCurvatureTextBox.MaxLength = 23;
			this.silentElbowCurvatureTextBox.Name = "silentElbowCurvatureTextBox";
			this.silentElbowCurvatureTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.silentElbowCurvatureTextBox.TextChanged += new System.EventHandler(this.SilentElbowCurvatureTextBox_TextChanged);
			// 
			// scurve2LengthTextBox
			// 
			resources.ApplyResources(this.scurve2LengthTextBox, "scurve2LengthTextBox");
			this.scurve2LengthTextBox.MaxLength = 23;
			this.scurve2LengthTextBox.Name = "scurve2LengthTextBox";
			this.scurve2LengthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.scurve2LengthTextBox.TextChanged += new System.EventHandler(this.scurve2LengthTextBox_TextChanged);
			// 
			// circleElbowCurvatureTextBox
			// 
			resources.ApplyResources(this.circleElbowCurvatureTextBox, "circleElbowCurvatureTextBox");
			this.circleElbowCurvatureTextBox.MaxLength = 23;
			this.circleElbowCurvatureTextBox.Name = "circleElbowCurvatureTextBox";
			this.circleElbowCurvatureTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.circleElbowCurvatureTextBox.TextChanged += new System.EventHandler(this.circleElbowCurvatureTextBox_TextChanged);
			// 
			// branch2LengthCXTextBox
			// 
			resources.ApplyResources(this.branch2LengthCXTextBox, "branch2LengthCXTextBox");
			this.branch2LengthCXTextBox.MaxLength = 23;
			this.branch2LengthCXTextBox.Name = "branch2LengthCXTextBox";
			this.branch2LengthCXTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.branch2LengthCXTextBox.TextChanged += new System.EventHandler(this.branch2LengthCXTextBox_TextChanged);
			// 
			// hopperPanel
			// 
			resources.ApplyResources(this.hopperPanel, "hopperPanel");
			this.hopperPanel.Controls.Add(this.hopperLengthModeRadioButton);
			this.hopperPanel.Controls.Add(this.hopperLengthTextBox);
			this.hopperPanel.Controls.Add(this.hopperAngleModeRadioButton);
			this.hopperPanel.Controls.Add(this.hopperAngleComboBox);
			this.hopperPanel.Name = "hopperPanel";
			// 
			// hopperLengthModeRadioButton
			// 
			resources.ApplyResources(this.hopperLengthModeRadioButton, "hopperLengthModeRadioButton");
			this.hopperLengthModeRadioButton.Checked = true;
			this.hopperLengthModeRadioButton.Name = "hopperLengthModeRadioButton";
			this.hopperLengthModeRadioButton.TabStop = true;
			this.hopperLengthModeRadioButton.UseVisualStyleBackColor = true;
			this.hopperLengthModeRadioButton.CheckedChanged += new System.EventHandler(this.HopperLengthModeRadioButton_CheckedChanged);
			// 
			// hopperLengthTextBox
			// 
			resources.ApplyResources(this.hopperLengthTextBox, "hopperLengthTextBox");
			this.hopperLengthTextBox.MaxLength = 23;
			this.hopperLengthTextBox.Name = "hopperLengthTextBox";
			this.hopperLengthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.hopperLengthTextBox.TextChanged += new System.EventHandler(this.HopperLengthTextBox_TextChanged);
			// 
			// hopperAngleModeRadioButton
			// 
			resources.ApplyResources(this.hopperAngleModeRadioButton, "hopperAngleModeRadioButton");
			this.hopperAngleModeRadioButton.Name = "hopperAngleModeRadioButton";
			this.hopperAngleModeRadioButton.UseVisualStyleBackColor = true;
			this.hopperAngleModeRadioButton.CheckedChanged += new System.EventHandler(this.HopperAngleModeRadioButton_CheckedChanged);
			// 
			// hopperAngleComboBox
			// 
			resources.ApplyResources(this.hopperAngleComboBox, "hopperAngleComboBox");
			this.hopperAngleComboBox.MaxLength = 23;
			this.hopperAngleComboBox.Name = "hopperAngleComboBox";
			this.hopperAngleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.EditableDropDownList;
			this.hopperAngleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.hopperAngleComboBox.TextChanged += new System.EventHandler(this.HopperAngleComboBox_TextChanged);
			// 
			// branch2LengthCYTextBox
			// 
			resources.ApplyResources(this.branch2LengthCYTextBox, "branch2LengthCYTextBox");
			this.branch2LengthCYTextBox.MaxLength = 23;
			this.branch2LengthCYTextBox.Name = "branch2LengthCYTextBox";
			this.branch2LengthCYTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.branch2LengthCYTextBox.TextChanged += new System.EventHandler(this.branch2LengthCYTextBox_TextChanged);
			// 
			// bumpHopperPanel
			// 
			resources.ApplyResources(this.bumpHopperPanel, "bumpHopperPanel");
			this.bumpHopperPanel.Controls.Add(this.bumpHopperLengthTextBox);
			this.bumpHopperPanel.Controls.Add(this.bumpHopperTumorTextBox);
			this.bumpHopperPanel.Name = "bumpHopperPanel";
			// 
			// bumpHopperLengthTextBox
			// 
			resources.ApplyResources(this.bumpHopperLengthTextBox, "bumpHopperLengthTextBox");
			this.bumpHopperLengthTextBox.MaxLength = 23;
			this.bumpHopperLengthTextBox.Name = "bumpHopperLengthTextBox";
			this.bumpHopperLengthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.bumpHopperLengthTextBox.TextChanged += new System.EventHandler(this.BumpHopperLengthTextBox_TextChanged);
			// 
			// bumpHopperTumorTextBox
			// 
			resources.ApplyResources(this.bumpHopperTumorTextBox, "bumpHopperTumorTextBox");
			this.bumpHopperTumorTextBox.MaxLength = 23;
			this.bumpHopperTumorTextBox.Name = "bumpHopperTumorTextBox";
			this.bumpHopperTumorTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.bumpHopperTumorTextBox.TextChanged += new System.EventHandler(this.BumpHopperTumorTextBox_TextChanged);
			// 
			// branch2LengthYTextBox
			// 
			resources.ApplyResources(this.branch2LengthYTextBox, "branch2LengthYTextBox");
			this.branch2LengthYTextBox.MaxLength = 23;
			this.branch2LengthYTextBox.Name = "branch2LengthYTextBox";
			this.branch2LengthYTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.branch2LengthYTextBox.TextChanged += new System.EventHandler(this.branch2LengthYTextBox_TextChanged);
			// 
			// offsetLengthTextBox
			// 
			resources.ApplyResources(this.offsetLengthTextBox, "offsetLengthTextBox");
			this.offsetLengthTextBox.MaxLength = 23;
			this.offsetLengthTextBox.Name = "offsetLengthTextBox";
			this.offsetLengthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.offsetLengthTextBox.TextChanged += new System.EventHandler(this.OffsetLengthTextBox_TextChanged);
			// 
			// scurveLengthTextBox
			// 
			resources.ApplyResources(this.scurveLengthTextBox, "scurveLengthTextBox");
			this.scurveLengthTextBox.MaxLength = 23;
			this.scurveLengthTextBox.Name = "scurveLengthTextBox";
			this.scurveLengthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.scurveLengthTextBox.TextChanged += new System.EventHandler(this.ScurveLengthTextBox_TextChanged);
			// 
			// tabPage2
			// 
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Controls.Add(this.vflatButton3);
			this.tabPage2.Controls.Add(this.vflatButton2);
			this.tabPage2.Controls.Add(this.vflatButton1);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// vflatButton3
			// 
			resources.ApplyResources(this.vflatButton3, "vflatButton3");
			this.vflatButton3.FlatStyle = false;
			this.vflatButton3.LargeImage = true;
			this.vflatButton3.Name = "vflatButton3";
			this.vflatButton3.ShowImage = true;
			this.vflatButton3.ShowText = false;
			this.vflatButton3.ButtonClick += new System.EventHandler(this.vflatButton3_ButtonClick);
			// 
			// vflatButton2
			// 
			resources.ApplyResources(this.vflatButton2, "vflatButton2");
			this.vflatButton2.FlatStyle = false;
			this.vflatButton2.LargeImage = true;
			this.vflatButton2.Name = "vflatButton2";
			this.vflatButton2.ShowImage = true;
			this.vflatButton2.ShowText = false;
			this.vflatButton2.ButtonClick += new System.EventHandler(this.vflatButton2_ButtonClick);
			// 
			// vflatButton1
			// 
			resources.ApplyResources(this.vflatButton1, "vflatButton1");
			this.vflatButton1.FlatStyle = false;
			this.vflatButton1.LargeImage = true;
			this.vflatButton1.Name = "vflatButton1";
			this.vflatButton1.ShowImage = true;
			this.vflatButton1.ShowText = false;
			this.vflatButton1.ButtonClick += new System.EventHandler(this.vflatButton1_ButtonClick);
			// 
			// helpIcon
			// 
			resources.ApplyResources(this.helpIcon, "helpIcon");
			this.helpIcon.Name = "helpIcon";
			this.helpIcon.PageName = "PipingCreateSettingPanel";
			// 
			// slopeComboBox
			// 
			resources.ApplyResources(this.slopeComboBox, "slopeComboBox");
			this.slopeComboBox.MaxLength = 32766;
			this.slopeComboBox.Name = "slopeComboBox";
			this.slopeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.EditableDropDownList;
			this.slopeComboBox.TextChanged += new System.EventHandler(this.SlopeComboBox_TextChanged);
			// 
			// bendComboBox
			// 
			resources.ApplyResources(this.bendComboBox, "bendComboBox");
			this.bendComboBox.MaxLength = 23;
			this.bendComboBox.Name = "bendComboBox";
			this.bendComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.EditableDropDownList;
			this.bendComboBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.bendComboBox.TextChanged += new System.EventHandler(this.BendComboBox_TextChanged);
			// 
			// divisionComboBox
			// 
			resources.ApplyResources(this.divisionComboBox, "divisionComboBox");
			this.divisionComboBox.MaxLength = 32766;
			this.divisionComboBox.Name = "divisionComboBox";
			this.divisionComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.divisionComboBox.SelectedIndexChanged += new System.EventHandler(this.DivisionComboBox_SelectedIndexChanged);
			// 
			// layerLabel
			// 
			resources.ApplyResources(this.layerLabel, "layerLabel");
			this.layerLabel.Name = "layerLabel";
			// 
			// partsSubSetLabel
			// 
			resources.ApplyResources(this.partsSubSetLabel, "partsSubSetLabel");
			this.partsSubSetLabel.Name = "partsSubSetLabel";
			// 
			// partsSubSetComboBox
			// 
			resources.ApplyResources(this.partsSubSetComboBox, "partsSubSetComboBox");
			this.partsSubSetComboBox.BoxOnly = true;
			this.partsSubSetComboBox.Expand = true;
			this.partsSubSetComboBox.Name = "partsSubSetComboBox";
			this.partsSubSetComboBox.SelectedChanged += new System.EventHandler(this.PartsSubSetComboBox_SelectedChanged);
			// 
			// layerComboBox
			// 
			resources.ApplyResources(this.layerComboBox, "layerComboBox");
			this.layerComboBox.Name = "layerComboBox";
			this.layerComboBox.SelectedChanged += new System.EventHandler(this.LayerComboBox_SelectedChanged);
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
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.intervalComboBox);
			this.panel1.Controls.Add(this.checkBoxPurposeMark);
			this.panel1.Controls.Add(this.flatButtonDown);
			this.panel1.Controls.Add(this.textBoxWithUnitPitch);
			this.panel1.Controls.Add(this.flatButtonUpper);
			this.panel1.Controls.Add(this.flatButtonDn);
			this.panel1.Controls.Add(this.sizeCheckBox);
			this.panel1.Controls.Add(this.flatButtonUp);
			this.panel1.Controls.Add(this.size1Label);
			this.panel1.Controls.Add(this.whChangeButton);
			this.panel1.Controls.Add(this.ductulatorButton);
			this.panel1.Controls.Add(this.size2ComboBox);
			this.panel1.Controls.Add(this.size2Label);
			this.panel1.Controls.Add(this.size1ComboBox);
			this.panel1.Controls.Add(this.heightComboBox);
			this.panel1.Controls.Add(this.baseFloorComboBox);
			this.panel1.Controls.Add(this.flatButtonSameHeight);
			this.panel1.Controls.Add(this.sizeBusductComboBox);
			this.panel1.Controls.Add(this.whSelectButton);
			this.panel1.Name = "panel1";
			// 
			// intervalComboBox
			// 
			resources.ApplyResources(this.intervalComboBox, "intervalComboBox");
			this.intervalComboBox.MaxLength = 23;
			this.intervalComboBox.Name = "intervalComboBox";
			this.intervalComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.EditableDropDownList;
			this.intervalComboBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.intervalComboBox.TextChanged += new System.EventHandler(this.IntervalComboBox_TextChanged);
			// 
			// checkBoxPurposeMark
			// 
			resources.ApplyResources(this.checkBoxPurposeMark, "checkBoxPurposeMark");
			this.checkBoxPurposeMark.Name = "checkBoxPurposeMark";
			this.checkBoxPurposeMark.UseVisualStyleBackColor = true;
			this.checkBoxPurposeMark.CheckedChanged += new System.EventHandler(this.checkBoxPurposeMark_CheckedChanged);
			// 
			// flatButtonDown
			// 
			resources.ApplyResources(this.flatButtonDown, "flatButtonDown");
			this.flatButtonDown.ButtonImageKey = "HeightDn";
			this.flatButtonDown.FlatStyle = false;
			this.flatButtonDown.Name = "flatButtonDown";
			this.flatButtonDown.ShowImage = true;
			this.flatButtonDown.ShowText = false;
			this.flatButtonDown.ButtonClick += new System.EventHandler(this.FlatButtonDown_ButtonClick);
			// 
			// textBoxWithUnitPitch
			// 
			resources.ApplyResources(this.textBoxWithUnitPitch, "textBoxWithUnitPitch");
			this.textBoxWithUnitPitch.BoxOnly = true;
			this.textBoxWithUnitPitch.MaxLength = 23;
			this.textBoxWithUnitPitch.Name = "textBoxWithUnitPitch";
			this.textBoxWithUnitPitch.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.textBoxWithUnitPitch.TextChanged += new System.EventHandler(this.textBoxWithUnitPitch_TextChanged);
			// 
			// flatButtonUpper
			// 
			resources.ApplyResources(this.flatButtonUpper, "flatButtonUpper");
			this.flatButtonUpper.ButtonImageKey = "HeightUp";
			this.flatButtonUpper.FlatStyle = false;
			this.flatButtonUpper.Name = "flatButtonUpper";
			this.flatButtonUpper.ShowImage = true;
			this.flatButtonUpper.ShowText = false;
			this.flatButtonUpper.ButtonClick += new System.EventHandler(this.FlatButtonUpper_ButtonClick);
			// 
			// flatButtonDn
			// 
			resources.ApplyResources(this.flatButtonDn, "flatButtonDn");
			this.flatButtonDn.ButtonImageKey = "HeightDn";
			this.flatButtonDn.FlatStyle = false;
			this.flatButtonDn.Name = "flatButtonDn";
			this.flatButtonDn.ShowImage = true;
			this.flatButtonDn.ButtonClick += new System.EventHandler(this.flatButtonDn_Click);
			// 
			// sizeCheckBox
			// 
			resources.ApplyResources(this.sizeCheckBox, "sizeCheckBox");
			this.sizeCheckBox.Name = "sizeCheckBox";
			this.sizeCheckBox.UseVisualStyleBackColor = true;
			this.sizeCheckBox.CheckedChanged += new System.EventHandler(this.sizeCheckBox_CheckedChanged);
			// 
			// flatButtonUp
			// 
			resources.ApplyResources(this.flatButtonUp, "flatButtonUp");
			this.flatButtonUp.ButtonImageKey = "HeightUp";
			this.flatButtonUp.FlatStyle = false;
			this.flatButtonUp.Name = "flatButtonUp";
			this.flatButtonUp.ShowImage = true;
			this.flatButtonUp.ButtonClick += new System.EventHandler(this.flatButtonUp_Click);
			// 
			// flatButtonSameHeight
			// 
			resources.ApplyResources(this.flatButtonSameHeight, "flatButtonSameHeight");
			this.flatButtonSameHeight.FlatStyle = false;
			this.flatButtonSameHeight.Name = "flatButtonSameHeight";
			this.flatButtonSameHeight.Vertical = true;
			this.flatButtonSameHeight.ButtonClick += new System.EventHandler(this.flatButtonSameHeight_ButtonClick);
			// 
			// sizeBusductComboBox
			// 
			resources.ApplyResources(this.sizeBusductComboBox, "sizeBusductComboBox");
			this.sizeBusductComboBox.DropDownMaximumHeight = 400;
			this.sizeBusductComboBox.Name = "sizeBusductComboBox";
			this.sizeBusductComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.sizeBusductComboBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.sizeBusductComboBox.SelectedIndexChanged += new System.EventHandler(this.sizeBusductComboBox_SelectedIndexChanged);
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
			// panel4
			// 
			resources.ApplyResources(this.panel4, "panel4");
			this.panel4.Controls.Add(this.offSetHeightTextBoxWithHeadline);
			this.panel4.Controls.Add(this.helpIcon3);
			this.panel4.Controls.Add(this.label1);
			this.panel4.Controls.Add(this.offSetHeightFlatComboBox);
			this.panel4.Name = "panel4";
			// 
			// offSetHeightTextBoxWithHeadline
			// 
			resources.ApplyResources(this.offSetHeightTextBoxWithHeadline, "offSetHeightTextBoxWithHeadline");
			this.offSetHeightTextBoxWithHeadline.MaxLength = 23;
			this.offSetHeightTextBoxWithHeadline.Name = "offSetHeightTextBoxWithHeadline";
			this.offSetHeightTextBoxWithHeadline.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.offSetHeightTextBoxWithHeadline.TextChanged += new System.EventHandler(this.offSetHeightTextBoxWithHeadline_TextChanged);
			// 
			// helpIcon3
			// 
			resources.ApplyResources(this.helpIcon3, "helpIcon3");
			this.helpIcon3.Name = "helpIcon3";
			this.helpIcon3.PageName = "PipingCreateSettingPanel1";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// offSetHeightFlatComboBox
			// 
			resources.ApplyResources(this.offSetHeightFlatComboBox, "offSetHeightFlatComboBox");
			this.offSetHeightFlatComboBox.ItemImageKeyArray = new string[0];
			this.offSetHeightFlatComboBox.ItemWidth = 60;
			this.offSetHeightFlatComboBox.Name = "offSetHeightFlatComboBox";
			this.offSetHeightFlatComboBox.SelectedChanged += new System.EventHandler(this.offSetHeightFlatComboBox_SelectedChanged);
			// 
			// comboBoxBaseFloorNameOnDesign
			// 
			resources.ApplyResources(this.comboBoxBaseFloorNameOnDesign, "comboBoxBaseFloorNameOnDesign");
			this.comboBoxBaseFloorNameOnDesign.MaxLength = 32766;
			this.comboBoxBaseFloorNameOnDesign.Name = "comboBoxBaseFloorNameOnDesign";
			this.comboBoxBaseFloorNameOnDesign.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxBaseFloorNameOnDesign.SelectedIndexChanged += new System.EventHandler(this.ComboBoxBaseFloorNameOnDesign_SelectedIndexChanged);
			// 
			// comboBoxKubun
			// 
			resources.ApplyResources(this.comboBoxKubun, "comboBoxKubun");
			this.comboBoxKubun.ItemImageKeyArray = new string[0];
			this.comboBoxKubun.ItemWidth = 60;
			this.comboBoxKubun.Name = "comboBoxKubun";
			this.comboBoxKubun.SelectedChanged += new System.EventHandler(this.comboBoxKubun_SelectedChanged);
			// 
			// panel3
			// 
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Controls.Add(this.noConnectCheckBox);
			this.panel3.Controls.Add(this.helpIcon2);
			this.panel3.Controls.Add(this.helpIcon1);
			this.panel3.Controls.Add(this.routeBaseCheckBox);
			this.panel3.Name = "panel3";
			// 
			// noConnectCheckBox
			// 
			resources.ApplyResources(this.noConnectCheckBox, "noConnectCheckBox");
			this.noConnectCheckBox.Name = "noConnectCheckBox";
			this.noConnectCheckBox.UseVisualStyleBackColor = true;
			this.noConnectCheckBox.CheckedChanged += new System.EventHandler(this.NoConnectCheckBox_CheckedChanged);
			// 
			// helpIcon2
			// 
			resources.ApplyResources(this.helpIcon2, "helpIcon2");
			this.helpIcon2.Name = "helpIcon2";
			this.helpIcon2.PageName = "PipingCreateAlignmentPanel_SetBaseVector";
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "PipingCreateCondition_NoConnect";
			// 
			// routeBaseCheckBox
			// 
			resources.ApplyResources(this.routeBaseCheckBox, "routeBaseCheckBox");
			this.routeBaseCheckBox.Name = "routeBaseCheckBox";
			this.routeBaseCheckBox.UseVisualStyleBackColor = true;
			this.routeBaseCheckBox.CheckedChanged += new System.EventHandler(this.RouteBaseCheckBox_CheckedChanged);
			// 
			// comboBoxWithHeadlinePlanSubset
			// 
			resources.ApplyResources(this.comboBoxWithHeadlinePlanSubset, "comboBoxWithHeadlinePlanSubset");
			this.comboBoxWithHeadlinePlanSubset.MaxLength = 32766;
			this.comboBoxWithHeadlinePlanSubset.Name = "comboBoxWithHeadlinePlanSubset";
			this.comboBoxWithHeadlinePlanSubset.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxWithHeadlinePlanSubset.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlinePlanSubset_SelectedIndexChanged);
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.bendComboBox);
			this.panel2.Controls.Add(this.slopeComboBox);
			this.panel2.Controls.Add(this.helpIcon);
			this.panel2.Name = "panel2";
			// 
			// flatButtonElCalc
			// 
			resources.ApplyResources(this.flatButtonElCalc, "flatButtonElCalc");
			this.flatButtonElCalc.FlatStyle = false;
			this.flatButtonElCalc.Name = "flatButtonElCalc";
			this.flatButtonElCalc.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonElCalc.ButtonClick += new System.EventHandler(this.flatButtonElCalc_ButtonClick);
			// 
			// checkBoxT16
			// 
			resources.ApplyResources(this.checkBoxT16, "checkBoxT16");
			this.checkBoxT16.Name = "checkBoxT16";
			this.checkBoxT16.UseVisualStyleBackColor = true;
			this.checkBoxT16.CheckedChanged += new System.EventHandler(this.checkBoxT16_CheckedChanged);
			// 
			// rackCoverTypeComboBox
			// 
			resources.ApplyResources(this.rackCoverTypeComboBox, "rackCoverTypeComboBox");
			this.rackCoverTypeComboBox.Name = "rackCoverTypeComboBox";
			this.rackCoverTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.rackCoverTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.rackCoverTypeComboBox_SelectedIndexChanged);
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
			this.wiringMaterialValueBox.DropDown += new System.EventHandler(this.wiringMaterialValueBox_DropDown);
			this.wiringMaterialValueBox.DrawTitle += new System.Windows.Forms.DrawItemEventHandler(this.wiringMaterialValueBox_DrawTitle);
			// 
			// panel6
			// 
			resources.ApplyResources(this.panel6, "panel6");
			this.panel6.Controls.Add(this.flowReverseCheckBox);
			this.panel6.Controls.Add(this.insulationDisplayCheckBox);
			this.panel6.Controls.Add(this.insulationThicknessValueBox);
			this.panel6.Controls.Add(this.insulationTypeValueBox);
			this.panel6.Controls.Add(this.insulationCheckBox);
			this.panel6.Controls.Add(this.flowDisplayCheckBox);
			this.panel6.Name = "panel6";
			// 
			// flowReverseCheckBox
			// 
			resources.ApplyResources(this.flowReverseCheckBox, "flowReverseCheckBox");
			this.flowReverseCheckBox.Name = "flowReverseCheckBox";
			this.flowReverseCheckBox.UseVisualStyleBackColor = true;
			this.flowReverseCheckBox.CheckedChanged += new System.EventHandler(this.flowReverseCheckBox_CheckedChanged);
			// 
			// insulationDisplayCheckBox
			// 
			resources.ApplyResources(this.insulationDisplayCheckBox, "insulationDisplayCheckBox");
			this.insulationDisplayCheckBox.Name = "insulationDisplayCheckBox";
			this.insulationDisplayCheckBox.UseVisualStyleBackColor = true;
			this.insulationDisplayCheckBox.CheckedChanged += new System.EventHandler(this.InsulationDisplayCheckBox_CheckedChanged);
			// 
			// insulationThicknessValueBox
			// 
			resources.ApplyResources(this.insulationThicknessValueBox, "insulationThicknessValueBox");
			this.insulationThicknessValueBox.Name = "insulationThicknessValueBox";
			this.insulationThicknessValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.EditableDropDownList;
			this.insulationThicknessValueBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			this.insulationThicknessValueBox.ValueChanged += new System.EventHandler(this.InsulationThicknessValueBox_ValueChanged);
			// 
			// insulationTypeValueBox
			// 
			resources.ApplyResources(this.insulationTypeValueBox, "insulationTypeValueBox");
			this.insulationTypeValueBox.Name = "insulationTypeValueBox";
			this.insulationTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.insulationTypeValueBox.SelectedIndexChanged += new System.EventHandler(this.InsulationTypeValueBox_SelectedIndexChanged);
			// 
			// insulationCheckBox
			// 
			resources.ApplyResources(this.insulationCheckBox, "insulationCheckBox");
			this.insulationCheckBox.Name = "insulationCheckBox";
			this.insulationCheckBox.UseVisualStyleBackColor = true;
			this.insulationCheckBox.CheckedChanged += new System.EventHandler(this.InsulationCheckBox_CheckedChanged);
			// 
			// flowDisplayCheckBox
			// 
			resources.ApplyResources(this.flowDisplayCheckBox, "flowDisplayCheckBox");
			this.flowDisplayCheckBox.Name = "flowDisplayCheckBox";
			this.flowDisplayCheckBox.UseVisualStyleBackColor = true;
			this.flowDisplayCheckBox.CheckedChanged += new System.EventHandler(this.FlowDisplayCheckBox_CheckedChanged);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.panel6);
			this.Controls.Add(this.wiringMaterialValueBox);
			this.Controls.Add(this.checkBoxT16);
			this.Controls.Add(this.flatButtonElCalc);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel4);
			this.Controls.Add(this.comboBoxWithHeadlinePlanSubset);
			this.Controls.Add(this.comboBoxBaseFloorNameOnDesign);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.comboBoxKubun);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.partsSubSetLabel);
			this.Controls.Add(this.partsSubSetComboBox);
			this.Controls.Add(this.divisionComboBox);
			this.Controls.Add(this.layerLabel);
			this.Controls.Add(this.layerComboBox);
			this.Controls.Add(this.rackCoverTypeComboBox);
			this.Name = "PipingCreateContextPanel2";
			this.tabControl.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.panel5.ResumeLayout(false);
			this.alignmentPanel.ResumeLayout(false);
			this.canvasPanel.ResumeLayout(false);
			this.canvasPanel.PerformLayout();
			this.hopperPanel.ResumeLayout(false);
			this.bumpHopperPanel.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel6.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
    }
}
