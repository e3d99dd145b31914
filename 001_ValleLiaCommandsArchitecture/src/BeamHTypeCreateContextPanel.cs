/*
 * A WinForms user control edits the settings for creating an H-section steel beam and copies every
 * edit into the BeamHTypeCreatePanel passed to its constructor. The constructor builds the
 * controls and fills the resist-cover combos from Application.ValueLists. InitParam then loads the
 * haunch menus, floor names, H-section sizes and the panel's current values, and only after that
 * sets bStarted. Every change handler writes back to the panel only once bStarted is true, so the
 * values assigned during loading are not sent back to it. SetControlEnabled works out which inputs
 * are shown or enabled from the size-appointment mode and the two haunch types, and reruns
 * whenever one of those changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Entities.Architecture.ResistCoverSetting;
using static ValleLia.Commands.Architecture.BeamHTypeCreatePanel;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 柱RC梁S造
	/// </summary>
	public class BeamHTypeCreateContextPanel : UserControl, IMoveFocusByEnterKey
	{
		private TextBoxWithHeadline textBoxBack;
		private TextBoxWithHeadline textBoxBreadth;
		private TextBoxWithHeadline textBoxIntervalFromTop;
		private FlatComboBox flatComboBoxFL;
		private FlatComboBox radioTypeComboBox;
		private TextBoxWithHeadline textBoxFlangeThickness;
		private TextBoxWithHeadline textBoxWebThickness;
		private Label label2;
		private FlatButton buttonAlignmentRight;
		private FlatButton buttonAlignmentCenter;
		private FlatButton buttonAlignmentLeft;
		private CheckBox checkBoxHaveBrokenLine;
		private Panel panelResistCover;
		private ComboBoxWithUnit comboBoxResistCoverThickness;
		private ValleLia.Forms.Controls.ComboBox comboBoxResistCoverShape;
		private CheckBox checkBoxResistCover;
		private Label labelSize;
		private ComboBoxWithHeadline comboBoxSize;
		private Label label3;
		private FlatButton buttonRotate0;
		private FlatButton buttonRotate90;
		private ComboBoxWithHeadline comboBoxWithHeadlineHaunchType2;
		private ComboBoxWithHeadline comboBoxWithHeadlineHaunchType1;
		private TextBoxWithHeadline textBoxBreadth2;
		private TextBoxWithHeadline textBoxBreadth1;
		private TextBoxWithHeadline textBoxHaunchLength2;
		private TextBoxWithHeadline textBoxHaunchLength1;
		private TextBoxWithHeadline textBoxBack1;
		private TextBoxWithHeadline textBoxBack2;
		private TextBoxWithHeadline textBoxHaunchStraightLength2;
		private TextBoxWithHeadline textBoxHaunchStraightLength1;
		private TextBoxWithHeadline textBoxLevelHaunchLength2;
		private TextBoxWithHeadline textBoxLevelHaunchLength1;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private IContainer components = null;

		// インスタンス・フィールド
		private BeamHTypeCreatePanel panel;
		/// <summary>
		/// False until InitParam finishes. Each handler checks it so that InitParam's own
		/// assignments to the controls never reach the panel; the alignment and rotation handlers
		/// still update their check states before this check.
		/// </summary>
		private bool bStarted;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public BeamHTypeCreateContextPanel(BeamHTypeCreatePanel panel)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// Runs after InitializeComponent so the default font reaches the controls that were
			// just created.
			DpiHelper.SetupDefaultFont(this);

			// インスタンスの初期化
			bStarted = false;
			this.panel = panel;

			// 築造種類の設定
			if (true)
			{
				// The order of these names matters: index 0 is treated as Shape.Parallel and any
				// other index as Shape.ReverseOfParallel, both in InitParam and in the shape
				// handler.
				string key = "CoverShape";
				var vl = Application.ValueLists[key];
				comboBoxResistCoverShape.Items.AddRange(vl.GetNameArray());
			}
			if (true)
			{
				string key = "ResistThickness";
				var vl = Application.ValueLists[key];
				// This combo gets the list's values rather than its names, because its text is
				// read back as a number through ValueInteger.
				comboBoxResistCoverThickness.Items.AddRange(vl.GetValueArray());
			}

			// Must come after both combos are filled, because InitParam selects an index in the
			// shape combo and writes text into the thickness combo.
			InitParam();
		}

		/// <summary>
		/// Every numeric text box here accepts non-negative doubles of up to 23 characters. The
		/// seven image keys of radioTypeComboBox line up with the Selected indices that SizeAppoint
		/// translates, and slot 4 has an empty key.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BeamHTypeCreateContextPanel));
			this.textBoxBack = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxBreadth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxIntervalFromTop = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.textBoxFlangeThickness = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWebThickness = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonAlignmentRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignmentCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignmentLeft = new ValleLia.Forms.Controls.FlatButton();
			this.checkBoxHaveBrokenLine = new System.Windows.Forms.CheckBox();
			this.panelResistCover = new System.Windows.Forms.Panel();
			this.comboBoxResistCoverShape = new ValleLia.Forms.Controls.ComboBox();
			this.comboBoxResistCoverThickness = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			this.checkBoxResistCover = new System.Windows.Forms.CheckBox();
			this.labelSize = new System.Windows.Forms.Label();
			this.comboBoxSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.label3 = new System.Windows.Forms.Label();
			this.buttonRotate0 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonRotate90 = new ValleLia.Forms.Controls.FlatButton();
			this.comboBoxWithHeadlineHaunchType2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadlineHaunchType1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.textBoxBreadth2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxBreadth1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxHaunchLength2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxHaunchLength1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxBack1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxBack2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxHaunchStraightLength2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxHaunchStraightLength1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxLevelHaunchLength2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxLevelHaunchLength1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.panelResistCover.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxBack
			// 
			resources.ApplyResources(this.textBoxBack, "textBoxBack");
			this.textBoxBack.MaxLength = 23;
			this.textBoxBack.Name = "textBoxBack";
			this.textBoxBack.ValueType = ValleLia.Forms.Controls.ValueType.DoubleFloatWithoutMinus;
			this.textBoxBack.TextChanged += new System.EventHandler(this.textBoxBack_TextChanged);
			// 
			// textBoxBreadth
			// 
			resources.ApplyResources(this.textBoxBreadth, "textBoxBreadth");
			this.textBoxBreadth.MaxLength = 23;
			this.textBoxBreadth.Name = "textBoxBreadth";
			this.textBoxBreadth.ValueType = ValleLia.Forms.Controls.ValueType.DoubleFloatWithoutMinus;
			this.textBoxBreadth.TextChanged += new System.EventHandler(this.textBoxBreadth_TextChanged);
			// 
			// textBoxIntervalFromTop
			// 
			resources.ApplyResources(this.textBoxIntervalFromTop, "textBoxIntervalFromTop");
			this.textBoxIntervalFromTop.MaxLength = 23;
			this.textBoxIntervalFromTop.Name = "textBoxIntervalFromTop";
			this.textBoxIntervalFromTop.ValueType = ValleLia.Forms.Controls.ValueType.DoubleFloatWithoutMinus;
			this.textBoxIntervalFromTop.TextChanged += new System.EventHandler(this.textBoxIntervalFromTop_TextChanged);
			// 
			// flatComboBoxFL
			// 
			resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
			this.flatComboBoxFL.ItemImageKeyArray = new string[0];
			this.flatComboBoxFL.ItemWidth = 60;
			this.flatComboBoxFL.Name = "flatComboBoxFL";
			this.flatComboBoxFL.Selected = 0;
			this.flatComboBoxFL.SelectedChanged += new System.EventHandler(this.flatComboBoxFL_SelectedChanged);
			// 
			// radioTypeComboBox
			// 
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.radioTypeComboBox.FlatStyle = false;
			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "RectangleTwoPoints",
        "LeftRightPoints",
        "LeftRightPoints",
        "RectangleFourPoints",
        "",
        "ContinuouslyPoints",
        "ContinuouslyPoints"};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 0;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
			// 
			// textBoxFlangeThickness
			// 
			resources.ApplyResources(this.textBoxFlangeThickness, "textBoxFlangeThickness");
			this.textBoxFlangeThickness.MaxLength = 23;
			this.textBoxFlangeThickness.Name = "textBoxFlangeThickness";
			this.textBoxFlangeThickness.ValueType = ValleLia.Forms.Controls.ValueType.DoubleFloatWithoutMinus;
			this.textBoxFlangeThickness.TextChanged += new System.EventHandler(this.textBoxFlangeThickness_TextChanged);
			// 
			// textBoxWebThickness
			// 
			resources.ApplyResources(this.textBoxWebThickness, "textBoxWebThickness");
			this.textBoxWebThickness.MaxLength = 23;
			this.textBoxWebThickness.Name = "textBoxWebThickness";
			this.textBoxWebThickness.ValueType = ValleLia.Forms.Controls.ValueType.DoubleFloatWithoutMinus;
			this.textBoxWebThickness.TextChanged += new System.EventHandler(this.textBoxWebThickness_TextChanged);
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
			this.buttonAlignmentRight.ButtonClick += new System.EventHandler(this.buttonAlignmentRight_Click);
			// 
			// buttonAlignmentCenter
			// 
			this.buttonAlignmentCenter.ButtonImageKey = "SteelAlignCenter";
			resources.ApplyResources(this.buttonAlignmentCenter, "buttonAlignmentCenter");
			this.buttonAlignmentCenter.Name = "buttonAlignmentCenter";
			this.buttonAlignmentCenter.ShowImage = true;
			this.buttonAlignmentCenter.ShowText = false;
			this.buttonAlignmentCenter.ButtonClick += new System.EventHandler(this.buttonAlignmentCenter_Click);
			// 
			// buttonAlignmentLeft
			// 
			this.buttonAlignmentLeft.ButtonImageKey = "SteelAlignLeft";
			resources.ApplyResources(this.buttonAlignmentLeft, "buttonAlignmentLeft");
			this.buttonAlignmentLeft.Name = "buttonAlignmentLeft";
			this.buttonAlignmentLeft.ShowImage = true;
			this.buttonAlignmentLeft.ShowText = false;
			this.buttonAlignmentLeft.ButtonClick += new System.EventHandler(this.buttonAlignmentLeft_Click);
			// 
			// checkBoxHaveBrokenLine
			// 
			resources.ApplyResources(this.checkBoxHaveBrokenLine, "checkBoxHaveBrokenLine");
			this.checkBoxHaveBrokenLine.Name = "checkBoxHaveBrokenLine";
			this.checkBoxHaveBrokenLine.UseVisualStyleBackColor = true;
			this.checkBoxHaveBrokenLine.CheckedChanged += new System.EventHandler(this.checkBoxHaveBrokenLine_CheckedChanged);
			// 
			// panelResistCover
			// 
			this.panelResistCover.Controls.Add(this.comboBoxResistCoverShape);
			this.panelResistCover.Controls.Add(this.comboBoxResistCoverThickness);
			resources.ApplyResources(this.panelResistCover, "panelResistCover");
			this.panelResistCover.Name = "panelResistCover";
			// 
			// comboBoxResistCoverShape
			// 
			this.comboBoxResistCoverShape.BoxOnly = true;
			this.comboBoxResistCoverShape.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxResistCoverShape, "comboBoxResistCoverShape");
			this.comboBoxResistCoverShape.MaxLength = 32766;
			this.comboBoxResistCoverShape.Name = "comboBoxResistCoverShape";
			this.comboBoxResistCoverShape.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxResistCoverShape.SelectedIndexChanged += new System.EventHandler(this.ComboBoxResistCoverShape_SelectedIndexChanged);
			// 
			// comboBoxResistCoverThickness
			// 
			this.comboBoxResistCoverThickness.BoxOnly = true;
			resources.ApplyResources(this.comboBoxResistCoverThickness, "comboBoxResistCoverThickness");
			this.comboBoxResistCoverThickness.MaxLength = 11;
			this.comboBoxResistCoverThickness.Name = "comboBoxResistCoverThickness";
			this.comboBoxResistCoverThickness.Style = ValleLia.Forms.Controls.ValueBoxStyle.Editable;
			this.comboBoxResistCoverThickness.ValueType = ValleLia.Forms.Controls.ValueType.IntegerWithoutMinus;
			this.comboBoxResistCoverThickness.TextChanged += new System.EventHandler(this.ComboBoxResistCoverThickness_TextChanged);
			// 
			// checkBoxResistCover
			// 
			resources.ApplyResources(this.checkBoxResistCover, "checkBoxResistCover");
			this.checkBoxResistCover.Name = "checkBoxResistCover";
			this.checkBoxResistCover.UseVisualStyleBackColor = true;
			this.checkBoxResistCover.CheckedChanged += new System.EventHandler(this.ResistCoverCheckedChanged);
			// 
			// labelSize
			// 
			resources.ApplyResources(this.labelSize, "labelSize");
			this.labelSize.Name = "labelSize";
			// 
			// comboBoxSize
			// 
			resources.ApplyResources(this.comboBoxSize, "comboBoxSize");
			this.comboBoxSize.MaxLength = 32766;
			this.comboBoxSize.Name = "comboBoxSize";
			this.comboBoxSize.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxSize.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSize_SelectedIndexChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// buttonRotate0
			// 
			this.buttonRotate0.ButtonImageKey = "SteelAngleHType0";
			resources.ApplyResources(this.buttonRotate0, "buttonRotate0");
			this.buttonRotate0.Name = "buttonRotate0";
			this.buttonRotate0.ShowImage = true;
			this.buttonRotate0.ShowText = false;
			this.buttonRotate0.ButtonClick += new System.EventHandler(this.buttonRotate0_Click);
			// 
			// buttonRotate90
			// 
			this.buttonRotate90.ButtonImageKey = "SteelAngleHType90";
			resources.ApplyResources(this.buttonRotate90, "buttonRotate90");
			this.buttonRotate90.Name = "buttonRotate90";
			this.buttonRotate90.ShowImage = true;
			this.buttonRotate90.ShowText = false;
			this.buttonRotate90.ButtonClick += new System.EventHandler(this.buttonRotate90_Click);
			// 
			// comboBoxWithHeadlineHaunchType2
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineHaunchType2, "comboBoxWithHeadlineHaunchType2");
			this.comboBoxWithHeadlineHaunchType2.MaxLength = 32766;
			this.comboBoxWithHeadlineHaunchType2.Name = "comboBoxWithHeadlineHaunchType2";
			this.comboBoxWithHeadlineHaunchType2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxWithHeadlineHaunchType2.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithHeadlineHaunchType2_SelectedIndexChanged);
			// 
			// comboBoxWithHeadlineHaunchType1
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineHaunchType1, "comboBoxWithHeadlineHaunchType1");
			this.comboBoxWithHeadlineHaunchType1.MaxLength = 32766;
			this.comboBoxWithHeadlineHaunchType1.Name = "comboBoxWithHeadlineHaunchType1";
			this.comboBoxWithHeadlineHaunchType1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxWithHeadlineHaunchType1.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithHeadlineHaunchType1_SelectedIndexChanged);
			// 
			// textBoxBreadth2
			// 
			resources.ApplyResources(this.textBoxBreadth2, "textBoxBreadth2");
			this.textBoxBreadth2.MaxLength = 23;
			this.textBoxBreadth2.Name = "textBoxBreadth2";
			this.textBoxBreadth2.ValueType = ValleLia.Forms.Controls.ValueType.DoubleFloatWithoutMinus;
			this.textBoxBreadth2.ValueChanged += new System.EventHandler(this.TextBoxBreadth2_ValueChanged);
			// 
			// textBoxBreadth1
			// 
			resources.ApplyResources(this.textBoxBreadth1, "textBoxBreadth1");
			this.textBoxBreadth1.MaxLength = 23;
			this.textBoxBreadth1.Name = "textBoxBreadth1";
			this.textBoxBreadth1.ValueType = ValleLia.Forms.Controls.ValueType.DoubleFloatWithoutMinus;
			this.textBoxBreadth1.ValueChanged += new System.EventHandler(this.TextBoxBreadth1_ValueChanged);
			// 
			// textBoxHaunchLength2
			// 
			resources.ApplyResources(this.textBoxHaunchLength2, "textBoxHaunchLength2");
			this.textBoxHaunchLength2.MaxLength = 23;
			this.textBoxHaunchLength2.Name = "textBoxHaunchLength2";
			this.textBoxHaunchLength2.ValueType = ValleLia.Forms.Controls.ValueType.DoubleFloatWithoutMinus;
			this.textBoxHaunchLength2.ValueChanged += new System.EventHandler(this.TextBoxHaunchLength2_ValueChanged);
			// 
			// textBoxHaunchLength1
			// 
			resources.ApplyResources(this.textBoxHaunchLength1, "textBoxHaunchLength1");
			this.textBoxHaunchLength1.MaxLength = 23;
			this.textBoxHaunchLength1.Name = "textBoxHaunchLength1";
			this.textBoxHaunchLength1.ValueType = ValleLia.Forms.Controls.ValueType.DoubleFloatWithoutMinus;
			this.textBoxHaunchLength1.ValueChanged += new System.EventHandler(this.TextBoxHaunchLength1_ValueChanged);
			// 
			// textBoxBack1
			// 
			resources.ApplyResources(this.textBoxBack1, "textBoxBack1");
			this.textBoxBack1.MaxLength = 23;
			this.textBoxBack1.Name = "textBoxBack1";
			this.textBoxBack1.ValueType = ValleLia.Forms.Controls.ValueType.DoubleFloatWithoutMinus;
			this.textBoxBack1.ValueChanged += new System.EventHandler(this.TextBoxBack1_ValueChanged);
			// 
			// textBoxBack2
			// 
			resources.ApplyResources(this.textBoxBack2, "textBoxBack2");
			this.textBoxBack2.MaxLength = 23;
			this.textBoxBack2.Name = "textBoxBack2";
			this.textBoxBack2.ValueType = ValleLia.Forms.Controls.ValueType.DoubleFloatWithoutMinus;
			this.textBoxBack2.ValueChanged += new System.EventHandler(this.TextBoxBack2_ValueChanged);
			// 
			// textBoxHaunchStraightLength2
			// 
			resources.ApplyResources(this.textBoxHaunchStraightLength2, "textBoxHaunchStraightLength2");
			this.textBoxHaunchStraightLength2.MaxLength = 23;
			this.textBoxHaunchStraightLength2.Name = "textBoxHaunchStraightLength2";
			this.textBoxHaunchStraightLength2.ValueType = ValleLia.Forms.Controls.ValueType.DoubleFloatWithoutMinus;
			this.textBoxHaunchStraightLength2.ValueChanged += new System.EventHandler(this.TextBoxHaunchStraightLength2_ValueChanged);
			// 
			// textBoxHaunchStraightLength1
			// 
			resources.ApplyResources(this.textBoxHaunchStraightLength1, "textBoxHaunchStraightLength1");
			this.textBoxHaunchStraightLength1.MaxLength = 23;
			this.textBoxHaunchStraightLength1.Name = "textBoxHaunchStraightLength1";
			this.textBoxHaunchStraightLength1.ValueType = ValleLia.Forms.Controls.ValueType.DoubleFloatWithoutMinus;
			this.textBoxHaunchStraightLength1.ValueChanged += new System.EventHandler(this.TextBoxHaunchStraightLength1_ValueChanged);
			// 
			// textBoxLevelHaunchLength2
			// 
			resources.ApplyResources(this.textBoxLevelHaunchLength2, "textBoxLevelHaunchLength2");
			this.textBoxLevelHaunchLength2.MaxLength = 23;
			this.textBoxLevelHaunchLength2.Name = "textBoxLevelHaunchLength2";
			this.textBoxLevelHaunchLength2.ValueType = ValleLia.Forms.Controls.ValueType.DoubleFloatWithoutMinus;
			this.textBoxLevelHaunchLength2.ValueChanged += new System.EventHandler(this.TextBoxLevelHaunchLength2_ValueChanged);
			// 
			// textBoxLevelHaunchLength1
			// 
			resources.ApplyResources(this.textBoxLevelHaunchLength1, "textBoxLevelHaunchLength1");
			this.textBoxLevelHaunchLength1.MaxLength = 23;
			this.textBoxLevelHaunchLength1.Name = "textBoxLevelHaunchLength1";
			this.textBoxLevelHaunchLength1.ValueType = ValleLia.Forms.Controls.ValueType.DoubleFloatWithoutMinus;
			this.textBoxLevelHaunchLength1.ValueChanged += new System.EventHandler(this.TextBoxLevelHaunchLength1_ValueChanged);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.textBoxLevelHaunchLength2);
			this.Controls.Add(this.textBoxLevelHaunchLength1);
			this.Controls.Add(this.textBoxHaunchStraightLength2);
			this.Controls.Add(this.textBoxHaunchStraightLength1);
			this.Controls.Add(this.comboBoxWithHeadlineHaunchType2);
			this.Controls.Add(this.comboBoxWithHeadlineHaunchType1);
			this.Controls.Add(this.textBoxBreadth2);
			this.Controls.Add(this.textBoxBreadth1);
			this.Controls.Add(this.textBoxHaunchLength2);
			this.Controls.Add(this.textBoxHaunchLength1);
			this.Controls.Add(this.textBoxBack1);
			this.Controls.Add(this.textBoxBack2);
			this.Controls.Add(this.panelResistCover);
			this.Controls.Add(this.checkBoxResistCover);
			this.Controls.Add(this.checkBoxHaveBrokenLine);
			this.Controls.Add(this.buttonRotate90);
			this.Controls.Add(this.buttonRotate0);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonAlignmentRight);
			this.Controls.Add(this.buttonAlignmentCenter);
			this.Controls.Add(this.buttonAlignmentLeft);
			this.Controls.Add(this.textBoxWebThickness);
			this.Controls.Add(this.radioTypeComboBox);
			this.Controls.Add(this.textBoxIntervalFromTop);
			this.Controls.Add(this.flatComboBoxFL);
			this.Controls.Add(this.textBoxBack);
			this.Controls.Add(this.textBoxBreadth);
			this.Controls.Add(this.labelSize);
			this.Controls.Add(this.textBoxFlangeThickness);
			this.Controls.Add(this.comboBoxSize);
			this.Name = "BeamHTypeCreateContextPanel";
			this.panelResistCover.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		// インスタンス・プロパティ
		public BeamHTypeCreatePanel.SizeAppointTypesBeamHtype SizeAppoint
		{
			// Maps the seven-slot combo index to a mode. Index 4, or any index outside 0 to 6,
			// falls through to DiagonalTwoPoints. For example, Selected 5 gives
			// ContinuouslyBothPoints and Selected 4 gives DiagonalTwoPoints.
			get
			{
				switch (radioTypeComboBox.Selected)
				{
				case 0:	return BeamHTypeCreatePanel.SizeAppointTypesBeamHtype.DiagonalTwoPoints;
				case 1:	return BeamHTypeCreatePanel.SizeAppointTypesBeamHtype.BothPoints;
				case 2:	return BeamHTypeCreatePanel.SizeAppointTypesBeamHtype.BothPointsAndSize;
				case 3:	return BeamHTypeCreatePanel.SizeAppointTypesBeamHtype.FourSides;
				case 4:	/*Nothing.*/break;
				case 5:	return BeamHTypeCreatePanel.SizeAppointTypesBeamHtype.ContinuouslyBothPoints;
				case 6:	return BeamHTypeCreatePanel.SizeAppointTypesBeamHtype.ContinuouslyBothPointsAndSize;
				}
				GC.KeepAlive(this);
				return BeamHTypeCreatePanel.SizeAppointTypesBeamHtype.DiagonalTwoPoints;
			}
			// The reverse mapping never chooses index 4, and any unlisted value selects 0.
			// InitParam sets this while bStarted is false, so the selection handler, if it fires,
			// does not write to the panel.
			set
			{
				switch (value)
				{
					case BeamHTypeCreatePanel.SizeAppointTypesBeamHtype.DiagonalTwoPoints:
						radioTypeComboBox.Selected = 0;
						break;
					case BeamHTypeCreatePanel.SizeAppointTypesBeamHtype.BothPoints:
						radioTypeComboBox.Selected = 1;
						break;
					case BeamHTypeCreatePanel.SizeAppointTypesBeamHtype.BothPointsAndSize:
						radioTypeComboBox.Selected = 2;
						break;
					case BeamHTypeCreatePanel.SizeAppointTypesBeamHtype.FourSides:
						radioTypeComboBox.Selected = 3;
						break;
					case BeamHTypeCreatePanel.SizeAppointTypesBeamHtype.ContinuouslyBothPoints:
						radioTypeComboBox.Selected = 5;
						break;
					case BeamHTypeCreatePanel.SizeAppointTypesBeamHtype.ContinuouslyBothPointsAndSize:
						radioTypeComboBox.Selected = 6;
						break;
					default:
						radioTypeComboBox.Selected = 0;
						break;
				}
				GC.KeepAlive(this);
			}
		}

		// インスタンス・メソッド
		public virtual void MoveFocusByEnterKey(
			MoveFocusByEnterKeyGroupList list)
		{
			// Every entry goes into group 0 in this order. The haunch fields, the floor combo, the
			// size combo and the alignment and rotation buttons are not in the Enter-key chain.
			list.Add(textBoxBreadth, 0);
			list.Add(textBoxBack, 0);
			list.Add(textBoxWebThickness, 0);
			list.Add(textBoxFlangeThickness, 0);
			
			list.Add(textBoxIntervalFromTop, 0);
			
			list.Add(checkBoxHaveBrokenLine, 0);
			
			list.Add(checkBoxResistCover, 0);
			list.Add(comboBoxResistCoverThickness, 0);
			list.Add(comboBoxResistCoverShape, 0);

			GC.KeepAlive(this);
		}

		// ヘルパー・メソッド
		private void InitParam()
		{
			// With a null panel nothing is loaded, but bStarted still becomes true below. That is
			// why each handler checks panel for null again.
			if (panel != null)
			{
				// Both haunch combos get the same three entries in the same order.
				// SetControlEnabled relies on that order: index 0 is the plain beam, 1 is a
				// haunch, 2 is a horizontal haunch.
				string MENU1 = "Normaly";//標準
				comboBoxWithHeadlineHaunchType1.Items.Add(MENU1); ;
				string MENU2 = "Haunch";//ハンチ
				comboBoxWithHeadlineHaunchType1.Items.Add( MENU2);
				string MENU3 = "Horizontal haunch";//水平ハンチ
				comboBoxWithHeadlineHaunchType1.Items.Add(MENU3);
				string MENU4 = "Normaly";//標準
				comboBoxWithHeadlineHaunchType2.Items.Add(MENU4); 
				string MENU5 = "Haunch";//ハンチ
				comboBoxWithHeadlineHaunchType2.Items.Add( MENU5);
				string MENU6 = "Horizontal haunch";//水平ハンチ
				comboBoxWithHeadlineHaunchType2.Items.Add(MENU6);

				// 階設定
				FloorHeightSetting fhs = panel.floorHeightSetting;
				if (fhs != null && fhs.FloorCount > 0)
				{
					FloorHeightSetting floorHeightSetting = panel.floorHeightSetting;
					flatComboBoxFL.Items.AddRange(floorHeightSetting.GetNamesArray());
					// The start index is FloorCount − 2 − CurrentFloorNo, clamped to 0. For
					// example, 5 floors with CurrentFloorNo 1 give 2, and CurrentFloorNo 4 gives
					// −1, which becomes 0. The selection is replaced later by panel.SelectedFloor.
					int selectedOffStd =
						-2
							- panel.floorHeightSetting.CurrentFloorNo;
					int selected = panel.floorHeightSetting.FloorCount + selectedOffStd;
					selected = (selected >= 0) ? selected : 0;
					flatComboBoxFL.Selected = selected;
				}
				foreach (SteelSizeTable.Item item
					in Application.SteelSizeTable.HTypeItems)
				{
					// Sizes are added in table order, so a comboBoxSize index is a position in
					// HTypeItems; panel.SelectedSizeIndex is stored and read back in that form.
					comboBoxSize.Items.Add(item.ToRoundString(false));
				}
				// Index 0 is selected first and then replaced by panel.SelectedSizeIndex a few
				// lines below.
				comboBoxSize.SelectedIndex = 0;

				// 寸法指定タイプ
				SizeAppoint = panel.SizeAppoint;

				// 梁幅
				textBoxBreadth.ValueDouble = panel.Breadth;
				// 小口
				textBoxBack.ValueDouble = panel.Back;
				// ウェブ厚み
				textBoxWebThickness.ValueDouble = panel.WebThickness;
				// フランジ厚み
				textBoxFlangeThickness.ValueDouble = panel.FlangeThickness;
				// 選択サイズ
				comboBoxSize.SelectedIndex = panel.SelectedSizeIndex;
				// ハンチ種類
				comboBoxWithHeadlineHaunchType1.SelectedIndex = panel.HaunchStyleIndex1;
				// Both haunch indices must be set before SetControlEnabled runs, because its
				// enabling rules read these combos.
				comboBoxWithHeadlineHaunchType2.SelectedIndex = panel.HaunchStyleIndex2;
				// ハンチ長さ
				textBoxHaunchLength1.ValueDouble = panel.HaunchLength1;
				textBoxHaunchLength2.ValueDouble = panel.HaunchLength2;
				// 垂直部分長さ
				textBoxHaunchStraightLength1.ValueDouble = panel.HaunchStraightLength1;
				textBoxHaunchStraightLength2.ValueDouble = panel.HaunchStraightLength2;
				// 寸法２
				textBoxBreadth1.ValueDouble = panel.Breadth1;
				textBoxBreadth2.ValueDouble = panel.Breadth2;
				// 水平ハンチ部分長さ
				textBoxLevelHaunchLength1.ValueDouble = panel.LevelHaunchLength1;
				textBoxLevelHaunchLength2.ValueDouble = panel.LevelHaunchLength2;
				// 小口
				textBoxBack1.ValueDouble = panel.Back1;
				textBoxBack2.ValueDouble = panel.Back2;
				// 基準階からのレベル
				textBoxIntervalFromTop.ValueDouble = panel.IntervalFromTop;
				// 選択床
				flatComboBoxFL.Selected = panel.SelectedFloor;
				// 破線
				checkBoxHaveBrokenLine.Checked = panel.HaveBrokenLine;
				// 築造
				checkBoxResistCover.Checked = panel.IsResistCover;
				//築造種類
				if (panel.ResistCoverShape == Shape.Parallel)
				{
					// 平行
					comboBoxResistCoverShape.SelectedIndex = 0;
				}
				else
				{
					// Any shape other than Parallel appears as index 1, the same way the shape
					// handler reads index 1 back.
					comboBoxResistCoverShape.SelectedIndex = 1;
				}
				// 築造厚み
				int thick =  panel.ResistCoverThickness;
				// The thickness combo is editable, so the stored value is shown as text and need
				// not be one of the list entries.
				comboBoxResistCoverThickness.Text = thick.ToString();
				
				// 90度回転
				buttonRotate0.Checked = (panel.IsRotate90 == false);
				// The two rotation buttons are kept mutually exclusive from the panel's single
				// flag.
				buttonRotate90.Checked = (panel.IsRotate90);
				// 基準位置
				buttonAlignmentCenter.Checked = false;
				buttonAlignmentLeft.Checked = false;
				buttonAlignmentRight.Checked = false;
				// A Position of 0 checks left, 1 center and 2 right. Any other value leaves all
				// three buttons unchecked after the reset above.
				switch (panel.Position) {
				case 0:		buttonAlignmentLeft.Checked = true; break;
				case 1:		buttonAlignmentCenter.Checked = true; break;
				case 2:		buttonAlignmentRight.Checked = true; break;
				}

				// Runs with all panel values in place and bStarted still false, so the first
				// layout matches the stored mode and haunch types.
				SetControlEnabled();
			}
			// Set even when panel is null, so later handlers run but skip writing to the panel.
			bStarted = true;
		}
		//==========================================================================================
		/// <summary>
		/// コントロールの有効無効化
		///	寸法：四辺と対角は表示ができない
		/// </summary>
		private void SetControlEnabled()
		{
			// 寸法３有効
			textBoxHaunchLength1.Enabled = true;
			// All ten haunch-side fields are re-enabled first, so the disabling below starts from
			// a known state each time and does not build on an earlier call.
			textBoxHaunchLength2.Enabled = true;
			textBoxHaunchStraightLength1.Enabled = true;
			textBoxHaunchStraightLength2.Enabled = true;
			textBoxBreadth1.Enabled = true;
			textBoxBreadth2.Enabled = true;
			textBoxLevelHaunchLength1.Enabled = true;
			textBoxLevelHaunchLength2.Enabled = true;
			textBoxBack1.Enabled = true;
			textBoxBack2.Enabled = true;

			// Reads the mode from the combo through the SizeAppoint getter, not from the panel.
			switch (SizeAppoint)
			{
				case SizeAppointTypesBeamHtype.DiagonalTwoPoints:
				case SizeAppointTypesBeamHtype.FourSides:
					// 寸法コンボボックスは非表示
					ChangeVisibleSizeInputForm(false);
					// In the diagonal and four-sides modes the breadth box is enabled only if at
					// least one end has a horizontal haunch (index 2). Breadth1 and Breadth2 are
					// disabled in these modes whatever the haunch types are.
					if (comboBoxWithHeadlineHaunchType1.SelectedIndex != 2 &&
						comboBoxWithHeadlineHaunchType2.SelectedIndex != 2 )
					{
						textBoxBreadth.Enabled = false;
					}
					else
					{
						textBoxBreadth.Enabled = true;
					}
					textBoxBreadth1.Enabled = false;
					textBoxBreadth2.Enabled = false;
					SetVisibleAlignmentButton(false);
				break;
				// In the both-points modes, breadth and the three alignment buttons are enabled,
				// and the size combo stays hidden.
				case SizeAppointTypesBeamHtype.BothPoints:
				case SizeAppointTypesBeamHtype.ContinuouslyBothPoints:
					// 寸法コンボボックスは非表示
					ChangeVisibleSizeInputForm(false);
					textBoxBreadth.Enabled = true;
					SetVisibleAlignmentButton(true);
				break;
				// In the with-size modes the free size boxes are hidden rather than disabled, so
				// textBoxBreadth keeps whatever Enabled state it already had.
				case SizeAppointTypesBeamHtype.BothPointsAndSize:
				case SizeAppointTypesBeamHtype.ContinuouslyBothPointsAndSize:
					// 寸法コンボボックスは表示
					ChangeVisibleSizeInputForm(true);
					SetVisibleAlignmentButton(true);
				break;
			}

			// ハンチ１
			if (comboBoxWithHeadlineHaunchType1.SelectedIndex <= 1)
			{

				// 寸法１
				textBoxBreadth1.Enabled = false;

				// 【ハンチ種類】：標準
				if (comboBoxWithHeadlineHaunchType1.SelectedIndex == 0)
				{
					// 寸法８
					textBoxHaunchLength1.Enabled = false;
					// 寸法９
					textBoxHaunchStraightLength1.Enabled = false;
					// 寸法１０
					textBoxLevelHaunchLength1.Enabled = false;
					// 寸法１１
					textBoxBack1.Enabled = false;
				}
			}

			// ハンチ２
			if (comboBoxWithHeadlineHaunchType2.SelectedIndex <= 1)
			{
				//────────────────────────────────
				// 寸法２
				textBoxBreadth2.Enabled = false;

				// 【ハンチ種類】：標準
				if (comboBoxWithHeadlineHaunchType2.SelectedIndex == 0)
				{
					// 寸法８
					textBoxHaunchLength2.Enabled = false;
					// 寸法９
					textBoxHaunchStraightLength2.Enabled = false;
					// 寸法１０
					textBoxLevelHaunchLength2.Enabled = false;
					// 寸法１１
					textBoxBack2.Enabled = false;
				}
			}

			// Before this line, a haunch type of 0 or 1 has disabled that end's breadth box, and
			// type 0 has also disabled its haunch length, straight length, level length and back.
			// Type 2 leaves every field at that end enabled.
			panelResistCover.Enabled = (checkBoxResistCover.Checked == true);
			GC.KeepAlive(this);
		}

		private void SetVisibleAlignmentButton(bool visible)
		{
			// Despite the name, this enables or disables the buttons and never changes whether
			// they are visible.
			buttonAlignmentLeft.Enabled = visible;
			buttonAlignmentCenter.Enabled = visible;
			buttonAlignmentRight.Enabled = visible;
			GC.KeepAlive(this);
		}
		private void ChangeVisibleSizeInputForm(bool visibleSizeComboBox)
		{
			// 寸法コンボボックスの表示非表示
			textBoxBreadth          .Visible = (visibleSizeComboBox == false);
			// The four free size boxes and the size label and combo are always shown as opposite
			// sets, so exactly one way of entering the section is visible.
			textBoxBack             .Visible = (visibleSizeComboBox == false);
			textBoxWebThickness     .Visible = (visibleSizeComboBox == false);
			textBoxFlangeThickness  .Visible = (visibleSizeComboBox == false);
			labelSize           .Visible = (visibleSizeComboBox == true);
			comboBoxSize        .Visible = (visibleSizeComboBox == true);
			GC.KeepAlive(this);
		}

		//==========================================================================================
		private void RadioTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
				{
					// Stores the raw combo index, so the panel may receive 4, and then recomputes
					// the layout. Neither step happens when panel is null.
					panel.RadioType = radioTypeComboBox.Selected;
					SetControlEnabled();
				}
			}
		}

		private void textBoxBreadth_TextChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.Breadth = textBoxBreadth.ValueDouble;
				GC.KeepAlive(this);
			}
		}

		private void textBoxBack_TextChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.Back = textBoxBack.ValueDouble;
				GC.KeepAlive(this);
			}
		}

		private void textBoxIntervalFromTop_TextChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.IntervalFromTop = textBoxIntervalFromTop.ValueDouble;
				GC.KeepAlive(this);
			}
		}

		private void flatComboBoxFL_SelectedChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.SelectedFloor = flatComboBoxFL.Selected;
				GC.KeepAlive(this);
			}
		}

		// ウェブ厚み
		private void textBoxWebThickness_TextChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.WebThickness = textBoxWebThickness.ValueDouble;
				GC.KeepAlive(this);
			}
		}

		// フランジ厚み
		private void textBoxFlangeThickness_TextChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.FlangeThickness = textBoxFlangeThickness.ValueDouble;
				GC.KeepAlive(this);
			}
		}

		private void buttonAlignmentCenter_Click(object sender, EventArgs e)
		{
			// The check states change even before loading finishes; the panel's Position is
			// written only after bStarted.
			buttonAlignmentCenter.Checked = true;
			buttonAlignmentLeft.Checked = false;
			buttonAlignmentRight.Checked = false;
			if (bStarted == true)
			{
				BeamHTypeCreatePanel p = panel;
				if (p != null)
					p.Position = 1;
				GC.KeepAlive(this);
			}
		}

		private void buttonAlignmentLeft_Click(object sender, EventArgs e)
		{
			buttonAlignmentCenter.Checked = false;
			buttonAlignmentLeft.Checked = true;
			buttonAlignmentRight.Checked = false;
			if (bStarted == true)
			{
				BeamHTypeCreatePanel p = panel;
				if (p != null)
					p.Position = 0;
				GC.KeepAlive(this);
			}
		}

		private void buttonAlignmentRight_Click(object sender, EventArgs e)
		{
			buttonAlignmentCenter.Checked = false;
			buttonAlignmentLeft.Checked = false;
			buttonAlignmentRight.Checked = true;
			if (bStarted == true)
			{
				BeamHTypeCreatePanel p = panel;
				if (p != null)
					p.Position = 2;
				GC.KeepAlive(this);
			}
		}

	
		private void buttonRotate0_Click(object sender, EventArgs e)
		{
			// buttonRotate0 and buttonRotate90 have their ButtonClick handlers attached in
			// InitializeComponent, so this code runs when either button is clicked.
			buttonRotate0.Checked = true;
			buttonRotate90.Checked = false;
			//────────────────────────────────────────
			if (bStarted == true)
			{
				// Reads the field into a local once, then null-checks and uses that same
				// reference.
				BeamHTypeCreatePanel p = panel;
				if (p != null)
					p.IsRotate90 = false;
				GC.KeepAlive(this);
			}
		}

		private void buttonRotate90_Click(object sender, EventArgs e)
		{
			buttonRotate0.Checked = false;
			buttonRotate90.Checked = true;
			//────────────────────────────────────────
			if (bStarted == true)
			{
				BeamHTypeCreatePanel p = panel;
				if (p != null)
					p.IsRotate90 = true;
				GC.KeepAlive(this);
			}
		}

		private void checkBoxHaveBrokenLine_CheckedChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.HaveBrokenLine = checkBoxHaveBrokenLine.Checked;
				GC.KeepAlive(this);
			}
		}

		private void ResistCoverCheckedChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				// After loading, the cover panel follows the check box here. During loading,
				// SetControlEnabled sets it instead.
				panelResistCover.Enabled = checkBoxResistCover.Checked;
				if (panel != null)
					panel.IsResistCover = checkBoxResistCover.Checked;
				GC.KeepAlive(this);
			}
		}

		private void ComboBoxResistCoverShape_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
				{
					// Index 0 means Parallel. Every other index, including −1 when nothing is
					// selected, means ReverseOfParallel.
					if (comboBoxResistCoverShape.SelectedIndex == 0)
					{
						panel.ResistCoverShape = Shape.Parallel;
					}
					else  
					{
						panel.ResistCoverShape = Shape.ReverseOfParallel;
					}
				}
				GC.KeepAlive(this);
			}
		}

		private void ComboBoxResistCoverThickness_TextChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.ResistCoverThickness = comboBoxResistCoverThickness.ValueInteger;
				GC.KeepAlive(this);
			}
		}

		// 寸法選択
		private void ComboBoxSize_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.SelectedSizeIndex = comboBoxSize.SelectedIndex;
				GC.KeepAlive(this);
			}
		}
		//==========================================================================================
		// ハンチ種類１
		private void ComboBoxWithHeadlineHaunchType1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				// SetControlEnabled reads the combo itself, so its result does not depend on this
				// handler writing the panel afterwards.
				SetControlEnabled();
				if (panel != null)
					panel.HaunchStyleIndex1 = comboBoxWithHeadlineHaunchType1.SelectedIndex;
				GC.KeepAlive(this);
			}
		}
		private void ComboBoxWithHeadlineHaunchType2_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				SetControlEnabled();

				if (panel != null)
					panel.HaunchStyleIndex2 = comboBoxWithHeadlineHaunchType2.SelectedIndex;
				GC.KeepAlive(this);
			}
		}
		//────────────────────────────────
		private void TextBoxHaunchLength1_ValueChanged(object sender, EventArgs e)
		{
			// These haunch-side boxes use ValueChanged rather than TextChanged, unlike the main
			// size boxes.
			if (bStarted == true)
			{
				if (panel != null)
					panel.HaunchLength1 = textBoxHaunchLength1.ValueDouble;
				GC.KeepAlive(this);
			}
		}
		private void TextBoxHaunchLength2_ValueChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.HaunchLength2 = textBoxHaunchLength2.ValueDouble;
				GC.KeepAlive(this);
			}
		}
		//────────────────────────────────
		// ハンチ垂直長さ
		private void TextBoxHaunchStraightLength1_ValueChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.HaunchStraightLength1 = textBoxHaunchStraightLength1.ValueDouble;
				GC.KeepAlive(this);
			}
		}
		private void TextBoxHaunchStraightLength2_ValueChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.HaunchStraightLength2 = textBoxHaunchStraightLength2.ValueDouble;
				GC.KeepAlive(this);
			}
		}
		//────────────────────────────────
		// 梁成2
		private void TextBoxBreadth1_ValueChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.Breadth1 = textBoxBreadth1.ValueDouble;
				GC.KeepAlive(this);
			}
		}
		private void TextBoxBreadth2_ValueChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.Breadth2 = textBoxBreadth2.ValueDouble;
				GC.KeepAlive(this);
			}
		}
		//────────────────────────────────
		// 水平ハンチ長さ
		private void TextBoxLevelHaunchLength1_ValueChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.LevelHaunchLength1 = textBoxLevelHaunchLength1.ValueDouble;
				GC.KeepAlive(this);
			}
		}
		private void TextBoxLevelHaunchLength2_ValueChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.LevelHaunchLength2 = textBoxLevelHaunchLength2.ValueDouble;
				GC.KeepAlive(this);
			}
		}
		//────────────────────────────────
		// 小口
		private void TextBoxBack1_ValueChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.Back1 = textBoxBack1.ValueDouble;
				GC.KeepAlive(this);
			}
		}
		private void TextBoxBack2_ValueChanged(object sender, EventArgs e)
		{
			if (bStarted == true)
			{
				if (panel != null)
					panel.Back2 = textBoxBack2.ValueDouble;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer's component container only on an explicit dispose.
			// base.Dispose then releases the child controls.
			if (disposing)
			{
				if (components != null)
					components.Dispose();
				GC.KeepAlive(this);
			}
			base.Dispose(disposing);
		}
	}
}
