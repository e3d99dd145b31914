/*
 * Runs an option panel for a steel-shape creation command and keeps its controls in step with two
 * shared settings objects: panelContent holds the shape type, size list, broken-line flag and
 * connect flag, and panelStyle holds the placement mode, axis angle, axis reversal, corner type,
 * base alignment, heights and floor. The constructor loads every control from these objects in
 * InitParam and sets bStarted only at the end of it. Every handler stops at a bStarted check
 * before it writes the changed value back and calls CommandOperation.RepeatTemp(). The private
 * AngleAxis, CornerType and BaseAlignment setters set button check states and also store the value
 * in panelStyle. SetRadioTypeIcons then works out from the placement mode and shape type which
 * controls are visible, where the corner buttons sit and which icons they show.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing.Text;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// コマンド画面
	/// </summary>
	public class SteelCreateContextPanel : UserControl, IMoveFocusByEnterKey
	{
		private System.Windows.Forms.Label labelSize;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxSize;
		private System.Windows.Forms.CheckBox checkBoxHaveBrokenLine;
		private ValleLia.Forms.Controls.FlatComboBox flatComboBoxSteelType;
		private System.Windows.Forms.CheckBox checkBoxReverseAngle;
		/// <summary>
		/// Shown only when the placement mode (panelStyle.RadioType) is 2; SetRadioTypeIcons
		/// switches it.
		/// </summary>
		private System.Windows.Forms.Label label4;
		private ValleLia.Forms.Controls.FlatButton buttonCornerNone;
		private ValleLia.Forms.Controls.FlatButton buttonCornerCut;
		private ValleLia.Forms.Controls.FlatButton buttonCornerL2;
		private ValleLia.Forms.Controls.FlatButton buttonCornerL1;
		/// <summary>
		/// Holds the nine depth-alignment buttons below; SetRadioTypeIcons shows it only in
		/// placement mode 1, in place of the separate horizontal and vertical alignment buttons.
		/// </summary>
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// All nine depth buttons share buttonAlignDepth_Click, which reads the alignment from each
		/// button's Name, so these names must keep the form "buttonAlignDepth" plus an Alignment
		/// member name.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton buttonAlignDepthRightBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignDepthCenter;
		private ValleLia.Forms.Controls.FlatButton buttonAlignDepthBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignDepthLeftTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignDepthLeftBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignDepthTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignDepthRight;
		private ValleLia.Forms.Controls.FlatButton buttonAlignDepthRightTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignDepthLeft;
		/// <summary>
		/// Three items; its selected index is stored directly as panelStyle.RadioType.
		/// </summary>
		private ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox;
		private System.Windows.Forms.CheckBox checkBoxHeight;
		/// <summary>
		/// Rotation buttons act as a radio group: the AngleAxis setter clears all four and checks
		/// one. SetRadioTypeIcons reloads their icons from panelStyle.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton buttonRotate270;
		private ValleLia.Forms.Controls.FlatButton buttonRotate180;
		private ValleLia.Forms.Controls.FlatButton buttonRotate90;
		private ValleLia.Forms.Controls.FlatButton buttonRotate0;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private ValleLia.Forms.Controls.FlatButton buttonAlignHRight;
		private ValleLia.Forms.Controls.FlatButton buttonAlignHCenter;
		private ValleLia.Forms.Controls.FlatButton buttonAlignHLeft;
		/// <summary>
		/// Second height input; SetRadioTypeIcons shows it only in placement mode 1.
		/// </summary>
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxHeight2;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Floor list filled by SetFloorComboBox; its selected index is stored as
		/// panelStyle.SelectedFloor.
		/// </summary>
		private ValleLia.Forms.Controls.FlatComboBox flatComboBoxFL;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxHeight;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVCenter;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVTop;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// False while controls are being filled, so handlers fired by programmatic changes do not
		/// write back or call RepeatTemp. InitParam sets it to true, and the steel-type handler
		/// briefly clears it again.
		/// </summary>
		private bool bStarted;
		/// <summary>
		/// Holds the shape type, size items, selected size and broken-line and connect flags this
		/// panel reads and writes.
		/// </summary>
		private SteelCreatePanel panelContent;
		/// <summary>
		/// Holds the placement settings this panel reads and writes, and supplies the rotation and
		/// alignment icons.
		/// </summary>
		private SteelCreateAnglePanel panelStyle;
		private FloorHeightSetting floorHeightSetting;
		private bool connectDrawing = false;
		/// <summary>
		/// Left edge of buttonCornerNone as laid out by the designer; SetRadioTypeIcons places all
		/// four corner buttons relative to it on every call.
		/// </summary>
		private int cornerButtonBaseLeft = 0;
		/// <summary>
		/// Designer left edge of flatComboBoxFL; placement mode 1 puts the combo here and other
		/// modes shift it left from here.
		/// </summary>
		private int comboBoxFLBaseLeft = 0;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SteelCreateContextPanel(SteelCreatePanel panelContent,
			SteelCreateAnglePanel	panelStyle, FloorHeightSetting floorHeightSetting)
		{
			// If any step fails, the partly built control is disposed before the exception is
			// passed on, so no half-initialised panel is left behind.
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);

				this.panelContent = panelContent;
				this.panelStyle = panelStyle;
				this.floorHeightSetting = floorHeightSetting;

				// The base positions must be read before InitParam, because InitParam calls
				// SetRadioTypeIcons, which moves these controls.
				cornerButtonBaseLeft = this.buttonCornerNone.Left;
				comboBoxFLBaseLeft = this.flatComboBoxFL.Left;

				// InitParam sets this again to 4 right after, so that value is the one that stays.
				this.groupBox1.Left = 6;

				InitParam();
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SteelCreateContextPanel));
			this.labelSize = new System.Windows.Forms.Label();
			this.comboBoxSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.checkBoxHaveBrokenLine = new System.Windows.Forms.CheckBox();
			this.flatComboBoxSteelType = new ValleLia.Forms.Controls.FlatComboBox();
			this.checkBoxReverseAngle = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.buttonCornerNone = new ValleLia.Forms.Controls.FlatButton();
			this.buttonCornerCut = new ValleLia.Forms.Controls.FlatButton();
			this.buttonCornerL2 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonCornerL1 = new ValleLia.Forms.Controls.FlatButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.buttonAlignDepthRightBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignDepthCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignDepthBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignDepthLeftTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignDepthLeftBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignDepthTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignDepthRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignDepthRightTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignDepthLeft = new ValleLia.Forms.Controls.FlatButton();
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.checkBoxHeight = new System.Windows.Forms.CheckBox();
			this.buttonRotate270 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonRotate180 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonRotate90 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonRotate0 = new ValleLia.Forms.Controls.FlatButton();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.buttonAlignHRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignHCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignHLeft = new ValleLia.Forms.Controls.FlatButton();
			this.textBoxHeight2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.label1 = new System.Windows.Forms.Label();
			this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
			this.textBoxHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.buttonAlignVBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVTop = new ValleLia.Forms.Controls.FlatButton();
			this.label5 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelSize
			// 
			resources.ApplyResources(this.labelSize, "labelSize");
			this.labelSize.Name = "labelSize";
			// 
			// comboBoxSize
			// 
			resources.ApplyResources(this.comboBoxSize, "comboBoxSize");
			this.comboBoxSize.Name = "comboBoxSize";
			this.comboBoxSize.Style = ValleLia.Forms.Controls.ValueBoxStyle.List;
			this.comboBoxSize.SelectedIndexChanged += new System.EventHandler(this.comboBoxSize_SelectedIndexChanged);
			// 
			// checkBoxHaveBrokenLine
			// 
			resources.ApplyResources(this.checkBoxHaveBrokenLine, "checkBoxHaveBrokenLine");
			this.checkBoxHaveBrokenLine.Name = "checkBoxHaveBrokenLine";
			this.checkBoxHaveBrokenLine.UseVisualStyleBackColor = true;
			this.checkBoxHaveBrokenLine.CheckedChanged += new System.EventHandler(this.checkBoxHaveBrokenLine_CheckedChanged);
			// 
			// flatComboBoxSteelType
			// 
			resources.ApplyResources(this.flatComboBoxSteelType, "flatComboBoxSteelType");
			this.flatComboBoxSteelType.ButtonBreakCount = 3;
			this.flatComboBoxSteelType.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxSteelType.FlatStyle = false;
			this.flatComboBoxSteelType.ItemImageKeyArray = new string[] {
        "Cmd.General.SteelCreate.HType",
        "Cmd.General.SteelCreate.LType",
        "Cmd.General.SteelCreate.CType",
        "Cmd.General.SteelCreate.LipType",
        "Cmd.General.SteelCreate.TType",
        "Cmd.General.SteelCreate.IType",
        "Cmd.General.SteelCreate.OType",
        "Cmd.General.SteelCreate.CubeType",
        "Cmd.General.SteelCreate.CylinderType",
        "Cmd.General.SteelCreate.FlatType",
        "Cmd.General.SteelCreate.DactorType"};
			this.flatComboBoxSteelType.ItemWidth = 112;
			this.flatComboBoxSteelType.LargeImage = true;
			this.flatComboBoxSteelType.Name = "flatComboBoxSteelType";
			this.flatComboBoxSteelType.Selected = 0;
			this.flatComboBoxSteelType.ShowImage = true;
			this.flatComboBoxSteelType.Vertical = true;
			this.flatComboBoxSteelType.SelectedChanged += new System.EventHandler(this.flatComboBoxSteelType_SelectedChanged);
			// 
			// checkBoxReverseAngle
			// 
			resources.ApplyResources(this.checkBoxReverseAngle, "checkBoxReverseAngle");
			this.checkBoxReverseAngle.Name = "checkBoxReverseAngle";
			this.checkBoxReverseAngle.UseVisualStyleBackColor = true;
			this.checkBoxReverseAngle.CheckedChanged += new System.EventHandler(this.checkBoxReverseAngle_CheckedChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// buttonCornerNone
			// 
			resources.ApplyResources(this.buttonCornerNone, "buttonCornerNone");
			this.buttonCornerNone.ButtonImageKey = "SteelRepeatCornerNone";
			this.buttonCornerNone.Name = "buttonCornerNone";
			this.buttonCornerNone.ShowImage = true;
			this.buttonCornerNone.ShowText = false;
			this.buttonCornerNone.ButtonClick += new System.EventHandler(this.buttonCornerNone_Click);
			// 
			// buttonCornerCut
			// 
			resources.ApplyResources(this.buttonCornerCut, "buttonCornerCut");
			this.buttonCornerCut.ButtonImageKey = "SteelRepeatCornerCut";
			this.buttonCornerCut.Name = "buttonCornerCut";
			this.buttonCornerCut.ShowImage = true;
			this.buttonCornerCut.ShowText = false;
			this.buttonCornerCut.ButtonClick += new System.EventHandler(this.buttonCornerCut_Click);
			// 
			// buttonCornerL2
			// 
			resources.ApplyResources(this.buttonCornerL2, "buttonCornerL2");
			this.buttonCornerL2.ButtonImageKey = "SteelRepeatCornerL2";
			this.buttonCornerL2.Name = "buttonCornerL2";
			this.buttonCornerL2.ShowImage = true;
			this.buttonCornerL2.ShowText = false;
			this.buttonCornerL2.ButtonClick += new System.EventHandler(this.buttonCornerL2_Click);
			// 
			// buttonCornerL1
			// 
			resources.ApplyResources(this.buttonCornerL1, "buttonCornerL1");
			this.buttonCornerL1.ButtonImageKey = "SteelRepeatCornerL1";
			this.buttonCornerL1.Name = "buttonCornerL1";
			this.buttonCornerL1.ShowImage = true;
			this.buttonCornerL1.ShowText = false;
			this.buttonCornerL1.ButtonClick += new System.EventHandler(this.buttonCornerL1_Click);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.buttonAlignDepthRightBottom);
			this.groupBox1.Controls.Add(this.buttonAlignDepthCenter);
			this.groupBox1.Controls.Add(this.buttonAlignDepthBottom);
			this.groupBox1.Controls.Add(this.buttonAlignDepthLeftTop);
			this.groupBox1.Controls.Add(this.buttonAlignDepthLeftBottom);
			this.groupBox1.Controls.Add(this.buttonAlignDepthTop);
			this.groupBox1.Controls.Add(this.buttonAlignDepthRight);
			this.groupBox1.Controls.Add(this.buttonAlignDepthRightTop);
			this.groupBox1.Controls.Add(this.buttonAlignDepthLeft);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// buttonAlignDepthRightBottom
			// 
			resources.ApplyResources(this.buttonAlignDepthRightBottom, "buttonAlignDepthRightBottom");
			this.buttonAlignDepthRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
			this.buttonAlignDepthRightBottom.Name = "buttonAlignDepthRightBottom";
			this.buttonAlignDepthRightBottom.ShowImage = true;
			this.buttonAlignDepthRightBottom.ShowText = false;
			this.buttonAlignDepthRightBottom.ButtonClick += new System.EventHandler(this.buttonAlignDepth_Click);
			// 
			// buttonAlignDepthCenter
			// 
			resources.ApplyResources(this.buttonAlignDepthCenter, "buttonAlignDepthCenter");
			this.buttonAlignDepthCenter.ButtonImageKey = "SteelAlignVCenter";
			this.buttonAlignDepthCenter.Name = "buttonAlignDepthCenter";
			this.buttonAlignDepthCenter.ShowImage = true;
			this.buttonAlignDepthCenter.ShowText = false;
			this.buttonAlignDepthCenter.ButtonClick += new System.EventHandler(this.buttonAlignDepth_Click);
			// 
			// buttonAlignDepthBottom
			// 
			resources.ApplyResources(this.buttonAlignDepthBottom, "buttonAlignDepthBottom");
			this.buttonAlignDepthBottom.ButtonImageKey = "SteelAlignVBottom";
			this.buttonAlignDepthBottom.Name = "buttonAlignDepthBottom";
			this.buttonAlignDepthBottom.ShowImage = true;
			this.buttonAlignDepthBottom.ShowText = false;
			this.buttonAlignDepthBottom.ButtonClick += new System.EventHandler(this.buttonAlignDepth_Click);
			// 
			// buttonAlignDepthLeftTop
			// 
			resources.ApplyResources(this.buttonAlignDepthLeftTop, "buttonAlignDepthLeftTop");
			this.buttonAlignDepthLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
			this.buttonAlignDepthLeftTop.Name = "buttonAlignDepthLeftTop";
			this.buttonAlignDepthLeftTop.ShowImage = true;
			this.buttonAlignDepthLeftTop.ShowText = false;
			this.buttonAlignDepthLeftTop.ButtonClick += new System.EventHandler(this.buttonAlignDepth_Click);
			// 
			// buttonAlignDepthLeftBottom
			// 
			resources.ApplyResources(this.buttonAlignDepthLeftBottom, "buttonAlignDepthLeftBottom");
			this.buttonAlignDepthLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
			this.buttonAlignDepthLeftBottom.Name = "buttonAlignDepthLeftBottom";
			this.buttonAlignDepthLeftBottom.ShowImage = true;
			this.buttonAlignDepthLeftBottom.ShowText = false;
			this.buttonAlignDepthLeftBottom.ButtonClick += new System.EventHandler(this.buttonAlignDepth_Click);
			// 
			// buttonAlignDepthTop
			// 
			resources.ApplyResources(this.buttonAlignDepthTop, "buttonAlignDepthTop");
			this.buttonAlignDepthTop.ButtonImageKey = "SteelAlignVTop";
			this.buttonAlignDepthTop.Name = "buttonAlignDepthTop";
			this.buttonAlignDepthTop.ShowImage = true;
			this.buttonAlignDepthTop.ShowText = false;
			this.buttonAlignDepthTop.ButtonClick += new System.EventHandler(this.buttonAlignDepth_Click);
			// 
			// buttonAlignDepthRight
			// 
			resources.ApplyResources(this.buttonAlignDepthRight, "buttonAlignDepthRight");
			this.buttonAlignDepthRight.ButtonImageKey = "SteelAlignVRight";
			this.buttonAlignDepthRight.Name = "buttonAlignDepthRight";
			this.buttonAlignDepthRight.ShowImage = true;
			this.buttonAlignDepthRight.ShowText = false;
			this.buttonAlignDepthRight.ButtonClick += new System.EventHandler(this.buttonAlignDepth_Click);
			// 
			// buttonAlignDepthRightTop
			// 
			resources.ApplyResources(this.buttonAlignDepthRightTop, "buttonAlignDepthRightTop");
			this.buttonAlignDepthRightTop.ButtonImageKey = "SteelAlignVRightTop";
			this.buttonAlignDepthRightTop.Name = "buttonAlignDepthRightTop";
			this.buttonAlignDepthRightTop.ShowImage = true;
			this.buttonAlignDepthRightTop.ShowText = false;
			this.buttonAlignDepthRightTop.ButtonClick += new System.EventHandler(this.buttonAlignDepth_Click);
			// 
			// buttonAlignDepthLeft
			// 
			resources.ApplyResources(this.buttonAlignDepthLeft, "buttonAlignDepthLeft");
			this.buttonAlignDepthLeft.ButtonImageKey = "SteelAlignVLeft";
			this.buttonAlignDepthLeft.Name = "buttonAlignDepthLeft";
			this.buttonAlignDepthLeft.ShowImage = true;
			this.buttonAlignDepthLeft.ShowText = false;
			this.buttonAlignDepthLeft.ButtonClick += new System.EventHandler(this.buttonAlignDepth_Click);
			// 
			// radioTypeComboBox
			// 
			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDown;
			this.radioTypeComboBox.FlatStyle = false;
			this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "SteelHorizon",
        "SteelVertical",
        "SteelRepeat"};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 0;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.radioTypeComboBox_SelectedChanged);
			// 
			// checkBoxHeight
			// 
			resources.ApplyResources(this.checkBoxHeight, "checkBoxHeight");
			this.checkBoxHeight.Name = "checkBoxHeight";
			this.checkBoxHeight.UseVisualStyleBackColor = true;
			this.checkBoxHeight.CheckedChanged += new System.EventHandler(this.checkBoxHeight_CheckedChanged);
			// 
			// buttonRotate270
			// 
			resources.ApplyResources(this.buttonRotate270, "buttonRotate270");
			this.buttonRotate270.Name = "buttonRotate270";
			this.buttonRotate270.ShowImage = true;
			this.buttonRotate270.ShowText = false;
			this.buttonRotate270.ButtonClick += new System.EventHandler(this.buttonRotate270_Click);
			// 
			// buttonRotate180
			// 
			resources.ApplyResources(this.buttonRotate180, "buttonRotate180");
			this.buttonRotate180.Name = "buttonRotate180";
			this.buttonRotate180.ShowImage = true;
			this.buttonRotate180.ShowText = false;
			this.buttonRotate180.ButtonClick += new System.EventHandler(this.buttonRotate180_Click);
			// 
			// buttonRotate90
			// 
			resources.ApplyResources(this.buttonRotate90, "buttonRotate90");
			this.buttonRotate90.Name = "buttonRotate90";
			this.buttonRotate90.ShowImage = true;
			this.buttonRotate90.ShowText = false;
			this.buttonRotate90.ButtonClick += new System.EventHandler(this.buttonRotate90_Click);
			// 
			// buttonRotate0
			// 
			resources.ApplyResources(this.buttonRotate0, "buttonRotate0");
			this.buttonRotate0.Name = "buttonRotate0";
			this.buttonRotate0.ShowImage = true;
			this.buttonRotate0.ShowText = false;
			this.buttonRotate0.ButtonClick += new System.EventHandler(this.buttonRotate0_Click);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// buttonAlignHRight
			// 
			resources.ApplyResources(this.buttonAlignHRight, "buttonAlignHRight");
			this.buttonAlignHRight.ButtonImageKey = "SteelAlignRight";
			this.buttonAlignHRight.Name = "buttonAlignHRight";
			this.buttonAlignHRight.ShowImage = true;
			this.buttonAlignHRight.ShowText = false;
			this.buttonAlignHRight.ButtonClick += new System.EventHandler(this.buttonAlignHRight_Click);
			// 
			// buttonAlignHCenter
			// 
			resources.ApplyResources(this.buttonAlignHCenter, "buttonAlignHCenter");
			this.buttonAlignHCenter.ButtonImageKey = "SteelAlignCenter";
			this.buttonAlignHCenter.Name = "buttonAlignHCenter";
			this.buttonAlignHCenter.ShowImage = true;
			this.buttonAlignHCenter.ShowText = false;
			this.buttonAlignHCenter.ButtonClick += new System.EventHandler(this.buttonAlignHCenter_Click);
			// 
			// buttonAlignHLeft
			// 
			resources.ApplyResources(this.buttonAlignHLeft, "buttonAlignHLeft");
			this.buttonAlignHLeft.ButtonImageKey = "SteelAlignLeft";
			this.buttonAlignHLeft.Name = "buttonAlignHLeft";
			this.buttonAlignHLeft.ShowImage = true;
			this.buttonAlignHLeft.ShowText = false;
			this.buttonAlignHLeft.ButtonClick += new System.EventHandler(this.buttonAlignHLeft_Click);
			// 
			// textBoxHeight2
			// 
			resources.ApplyResources(this.textBoxHeight2, "textBoxHeight2");
			this.textBoxHeight2.Name = "textBoxHeight2";
			this.textBoxHeight2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxHeight2.TextChanged += new System.EventHandler(this.textBoxHeight2_TextChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// flatComboBoxFL
			// 
			resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
			this.flatComboBoxFL.ItemImageKeyArray = new string[] {};
			this.flatComboBoxFL.ItemWidth = 60;
			this.flatComboBoxFL.Name = "flatComboBoxFL";
			this.flatComboBoxFL.Selected = 0;
			this.flatComboBoxFL.SelectedChanged += new System.EventHandler(this.flatComboBoxFL_SelectedChanged);
			// 
			// textBoxHeight
			// 
			resources.ApplyResources(this.textBoxHeight, "textBoxHeight");
			this.textBoxHeight.Name = "textBoxHeight";
			this.textBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxHeight.TextChanged += new System.EventHandler(this.textBoxHeight_TextChanged);
			// 
			// buttonAlignVBottom
			// 
			resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
			this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
			this.buttonAlignVBottom.Name = "buttonAlignVBottom";
			this.buttonAlignVBottom.ShowImage = true;
			this.buttonAlignVBottom.ShowText = false;
			this.buttonAlignVBottom.ButtonClick += new System.EventHandler(this.buttonAlignVBottom_Click);
			// 
			// buttonAlignVCenter
			// 
			resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
			this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
			this.buttonAlignVCenter.Name = "buttonAlignVCenter";
			this.buttonAlignVCenter.ShowImage = true;
			this.buttonAlignVCenter.ShowText = false;
			this.buttonAlignVCenter.ButtonClick += new System.EventHandler(this.buttonAlignVCenter_Click);
			// 
			// buttonAlignVTop
			// 
			resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
			this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
			this.buttonAlignVTop.Name = "buttonAlignVTop";
			this.buttonAlignVTop.ShowImage = true;
			this.buttonAlignVTop.ShowText = false;
			this.buttonAlignVTop.ButtonClick += new System.EventHandler(this.buttonAlignVTop_Click);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// SteelCreateContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label5);
			this.Controls.Add(this.buttonAlignVBottom);
			this.Controls.Add(this.buttonAlignVCenter);
			this.Controls.Add(this.buttonAlignVTop);
			this.Controls.Add(this.checkBoxReverseAngle);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.buttonCornerNone);
			this.Controls.Add(this.buttonCornerCut);
			this.Controls.Add(this.buttonCornerL2);
			this.Controls.Add(this.buttonCornerL1);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.radioTypeComboBox);
			this.Controls.Add(this.checkBoxHeight);
			this.Controls.Add(this.buttonRotate270);
			this.Controls.Add(this.buttonRotate180);
			this.Controls.Add(this.buttonRotate90);
			this.Controls.Add(this.buttonRotate0);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonAlignHRight);
			this.Controls.Add(this.buttonAlignHCenter);
			this.Controls.Add(this.buttonAlignHLeft);
			this.Controls.Add(this.textBoxHeight2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.flatComboBoxFL);
			this.Controls.Add(this.textBoxHeight);
			this.Controls.Add(this.labelSize);
			this.Controls.Add(this.comboBoxSize);
			this.Controls.Add(this.checkBoxHaveBrokenLine);
			this.Controls.Add(this.flatComboBoxSteelType);
			this.Name = "SteelCreateContextPanel";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// 折線にするか？プロパティ
		/// </summary>
		public bool ConnectDrawing
		{
			// Not read anywhere else in this panel; the handlers copy panelContent.ConnectDrawing
			// into it after a type or mode change.
			get { return connectDrawing; }
			set
			{
				// When true, only the rotation button that is already checked stays enabled, so
				// the current angle shows but cannot be changed. Axis reversal and size selection
				// are turned off as well.
				if (value)
				{
					//図形接続時は角度0固定
					if (!this.buttonRotate0.Checked) this.buttonRotate0.Enabled = false;
					if (!this.buttonRotate90.Checked) this.buttonRotate90.Enabled = false;
					if (!this.buttonRotate180.Checked) this.buttonRotate180.Enabled = false;
					if (!this.buttonRotate270.Checked) this.buttonRotate270.Enabled = false;
				}
				else
				{
					this.buttonRotate0.Enabled = true;
					this.buttonRotate90.Enabled = true;
					this.buttonRotate180.Enabled = true;
					this.buttonRotate270.Enabled = true;
				}
				this.checkBoxReverseAngle.Enabled = value == true ? false : true;
				this.comboBoxSize.Enabled = Convert.ToBoolean(!value);
				this.connectDrawing = value;
			}
		}

		/// <summary>
		/// フォーカス移動先
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Both height boxes are added to group 0 of the Enter-key focus order.
			list.Add(this.textBoxHeight, 0);
			list.Add(this.textBoxHeight2, 0);
		}

		/// <summary>
		/// Write-only. The value is stored unchanged in panelStyle; the adjusted copy below only
		/// decides which rotation button shows as checked.
		/// </summary>
		private double AngleAxis
		{
			set
			{
				panelStyle.AngleAxis = value;
				buttonRotate0.Checked = false;
				buttonRotate90.Checked = false;
				buttonRotate180.Checked = false;
				buttonRotate270.Checked = false;

				// With a reversed axis the stored angle is the button angle plus 90. For example,
				// 90 stored shows as 0 and checks buttonRotate0.
				if(panelStyle.ReverseAxis)
				{
					//軸逆なら軸の方向角度を-90度にする
					value -= 90;
				}

				// A negative result can only come from a reversed axis with 0 stored (0 - 90 =
				// -90), which maps to the 270 button. A non-negative value other than 0, 90, 180
				// or 270 leaves every button unchecked.
				if (value < 0)
				{
					buttonRotate270.Checked = true;
				}
				else if (value == 0)
				{
					buttonRotate0.Checked = true;
				}
				else if (value == 90)
				{
					buttonRotate90.Checked = true;
				}
				else if (value == 180)
				{
					buttonRotate180.Checked = true;
				}
				else if (value == 270)
				{
					buttonRotate270.Checked = true;
				}
				SetRadioTypeIcons();
			}
		}

		/// <summary>
		/// Write-only. Values 0 to 3 check the None, L1, L2 and Cut buttons. Any other value checks
		/// none of them but is still stored in panelStyle.
		/// </summary>
		private int CornerType
		{
			set
			{
				this.buttonCornerNone.Checked = false;
				this.buttonCornerL1.Checked = false;
				this.buttonCornerL2.Checked = false;
				this.buttonCornerCut.Checked = false;

				switch(value)
				{
					case 0:
						this.buttonCornerNone.Checked = true;
						break;
					case 1:
						this.buttonCornerL1.Checked = true;
						break;
					case 2:
						this.buttonCornerL2.Checked = true;
						break;
					case 3:
						this.buttonCornerCut.Checked = true;
						break;
				}
				panelStyle.CornerType = value;
			}
		}

		/// <summary>
		/// The getter reads only the horizontal and vertical buttons, not the depth grid, which the
		/// setter keeps in step with them. For example, HLeft and VBottom checked gives LeftBottom,
		/// and neither side nor top/bottom checked gives Center.
		/// </summary>
		private Alignment BaseAlignment
		{
			get
			{
				if(this.buttonAlignHLeft.Checked)
				{
					if(this.buttonAlignVTop.Checked) return Alignment.LeftTop; 
					if(this.buttonAlignVBottom.Checked) return Alignment.LeftBottom;
					return Alignment.Left;
				}
				if(this.buttonAlignHRight.Checked)
				{
					if(this.buttonAlignVTop.Checked) return Alignment.RightTop; 
					if(this.buttonAlignVBottom.Checked) return Alignment.RightBottom;
					return Alignment.Right;
				}
				if(this.buttonAlignVTop.Checked) return Alignment.Top; 
				if(this.buttonAlignVBottom.Checked) return Alignment.Bottom;
				return Alignment.Center;
			}
			set
			{
				// All fifteen alignment buttons are cleared first, so exactly one depth button and
				// one button in each row end up checked.
				this.buttonAlignHLeft.Checked = false;
				this.buttonAlignHCenter.Checked = false;
				this.buttonAlignHRight.Checked = false;
				this.buttonAlignVTop.Checked = false;
				this.buttonAlignVCenter.Checked = false;
				this.buttonAlignVBottom.Checked = false;
				this.buttonAlignDepthLeftTop.Checked = false;
				this.buttonAlignDepthTop.Checked = false;
				this.buttonAlignDepthRightTop.Checked = false;
				this.buttonAlignDepthLeft.Checked = false;
				this.buttonAlignDepthCenter.Checked = false;
				this.buttonAlignDepthRight.Checked = false;
				this.buttonAlignDepthLeftBottom.Checked = false;
				this.buttonAlignDepthBottom.Checked = false;
				this.buttonAlignDepthRightBottom.Checked = false;

				switch(value)
				{
					case Alignment.LeftBottom:
						this.buttonAlignDepthLeftBottom.Checked = true;
						this.buttonAlignHLeft.Checked = true;
						this.buttonAlignVBottom.Checked = true;
						break;
					case Alignment.Bottom:
						this.buttonAlignDepthBottom.Checked = true;
						this.buttonAlignHCenter.Checked = true;
						this.buttonAlignVBottom.Checked = true;
						break;
					case Alignment.RightBottom:
						this.buttonAlignDepthRightBottom.Checked = true;
						this.buttonAlignHRight.Checked = true;
						this.buttonAlignVBottom.Checked = true;
						break;
					case Alignment.Left:
						this.buttonAlignDepthLeft.Checked = true;
						this.buttonAlignHLeft.Checked = true;
						this.buttonAlignVCenter.Checked = true;
						break;
					case Alignment.Center:
						this.buttonAlignDepthCenter.Checked = true;
						this.buttonAlignHCenter.Checked = true;
						this.buttonAlignVCenter.Checked = true;
						break;
					case Alignment.Right:
						this.buttonAlignDepthRight.Checked = true;
						this.buttonAlignHRight.Checked = true;
						this.buttonAlignVCenter.Checked = true;
						break;
					case Alignment.LeftTop:
					// Alignment values not listed here check the LeftTop buttons, but the value
					// itself is still what gets stored in panelStyle.
					default:
						this.buttonAlignDepthLeftTop.Checked = true;
						this.buttonAlignHLeft.Checked = true;
						this.buttonAlignVTop.Checked = true;
						break;
					case Alignment.Top:
						this.buttonAlignDepthTop.Checked = true;
						this.buttonAlignHCenter.Checked = true;
						this.buttonAlignVTop.Checked = true;
						break;
					case Alignment.RightTop:
						this.buttonAlignDepthRightTop.Checked = true;
						this.buttonAlignHRight.Checked = true;
						this.buttonAlignVTop.Checked = true;
						break;
				}

				panelStyle.BaseAlignment = value;
				SetRadioTypeIcons();
			}
		}

		//------------------------------------------------------------


		/// <summary>
		/// パラメータセット
		/// </summary>
		private void InitParam()
		{
			//階リスト
			SetFloorComboBox();

			// Runs while bStarted is false, so the control assignments below do not trigger
			// write-back. The AngleAxis, CornerType and BaseAlignment setters are not guarded, so
			// they write the same values back to panelStyle.
			this.groupBox1.Left = 4;

			// typeFlag counts from 1 and the combo index from 0, so typeFlag 1 selects the first
			// item. The steel-type handler adds 1 back.
			flatComboBoxSteelType.Selected = panelContent.typeFlag - 1;
			checkBoxHaveBrokenLine.Checked = panelContent.Checked;

			// Size items are copied into a string array and added in one AddRange on the
			// underlying ArrayList.
			var sc = panelContent.GetSteelSizeItems();
			string[] items = new string[sc.Count];
			sc.CopyTo(items, 0);
			comboBoxSize.Items.Clear();
			((System.Collections.ArrayList)comboBoxSize.Items).AddRange(items);
			this.comboBoxSize.SelectedIndex = panelContent.SelectedSize;

			radioTypeComboBox.Selected = panelStyle.RadioType;

			AngleAxis = panelStyle.AngleAxis;
			CornerType = panelStyle.CornerType;
			BaseAlignment = panelStyle.BaseAlignment;
			checkBoxReverseAngle.Checked = panelStyle.ReverseAxis;
			checkBoxHeight.Checked = panelStyle.HeightEnable;
			textBoxHeight.ValueDouble = panelStyle.FloorHeight;
			textBoxHeight2.ValueDouble = panelStyle.FloorHeight2;
			// This replaces the current-floor selection that SetFloorComboBox made, using the
			// floor stored in panelStyle.
			flatComboBoxFL.Selected = panelStyle.SelectedFloor;

			//折線モード設定
			switch(panelContent.typeFlag)
			{
				// Shape types 8, 9 and 10 turn the broken-line option off. The same switch is
				// repeated in the steel-type handler.
				case 8:
				case 9:
				case 10:
					checkBoxHaveBrokenLine.Enabled = false;
					break;
				default:
					checkBoxHaveBrokenLine.Enabled = true;
					break;
			}
			SetRadioTypeIcons();
			this.bStarted = true;
		}

		/// <summary>
		/// 階リストセット
		/// </summary>
		private void SetFloorComboBox()
		{
			// Always cleared first, so a null setting or zero floors leaves the list empty.
			this.flatComboBoxFL.Items.Clear();
			if (this.floorHeightSetting != null && this.floorHeightSetting.FloorCount > 0)
			{
				this.flatComboBoxFL.Items.AddRange(this.floorHeightSetting.GetNamesArray());
				int curfl = this.floorHeightSetting.CurrentFloorNo;
				if (curfl >= 0)
				{
					// The list index counts from the opposite end of the floor number. For
					// example, with 5 floors and current floor 1 the index is 5 - 1 - 1 = 3. A
					// negative floor number leaves the selection unchanged.
					int fl = this.floorHeightSetting.FloorCount - curfl - 1;
					this.flatComboBoxFL.Selected = fl;
				}
			}
		}

		/// <summary>
		/// ラジオタイプアイコンセット
		/// </summary>
		private void SetRadioTypeIcons()
		{
			int steeltype = panelContent.typeFlag;
			int radioType = panelStyle.RadioType;
			bool reverseAngle = panelStyle.ReverseAxis;

			// Mode 1 shows the depth grid, a second height box and the labels, and keeps the
			// height inputs always enabled. Every other mode shows the separate alignment rows and
			// the height checkbox, which then enables or disables the height inputs.
			if (radioType == 1)
			{
				//ボタン切り替え
				this.label2.Visible = false;
				this.buttonAlignHCenter.Visible = false;
				this.buttonAlignHLeft.Visible = false;
				this.buttonAlignHRight.Visible = false;
				this.buttonAlignVCenter.Visible = false;
				this.buttonAlignVTop.Visible = false;
				this.buttonAlignVBottom.Visible = false;
				this.groupBox1.Visible = true;
				this.checkBoxHeight.Visible = false;
				textBoxHeight.Enabled = true;
				flatComboBoxFL.Enabled = true;

				this.textBoxHeight2.Visible = true;
				flatComboBoxFL.Left = comboBoxFLBaseLeft;

				this.label1.Visible = true;
				this.label5.Visible = true;
			}
			else
			{
				//ボタン切り替え
				this.label2.Visible = true;
				this.buttonAlignHCenter.Visible = true;
				this.buttonAlignHLeft.Visible = true;
				this.buttonAlignHRight.Visible = true;
				this.buttonAlignVCenter.Visible = true;
				this.buttonAlignVTop.Visible = true;
				this.buttonAlignVBottom.Visible = true;
				this.groupBox1.Visible = false;
				this.checkBoxHeight.Visible = true;
				textBoxHeight.Enabled = checkBoxHeight.Checked;
				flatComboBoxFL.Enabled = checkBoxHeight.Checked;

				this.textBoxHeight2.Visible = false;
				// Outside mode 1 the floor combo moves left by 98 logical units, scaled for DPI,
				// from its designer position.
				int basewidth = this.comboBoxFLBaseLeft - DpiHelper.ToDevice(98);
				flatComboBoxFL.Left = basewidth;

				this.label1.Visible = false;
				this.label5.Visible = false;
			}

			// All rotation, reversal and corner buttons are hidden here, and the shape-type switch
			// below shows only those that apply. A typeFlag outside 1 to 11 leaves them all
			// hidden.
			this.buttonRotate0.Visible = false;
			this.buttonRotate90.Visible = false;
			this.buttonRotate180.Visible = false;
			this.buttonRotate270.Visible = false;
			this.checkBoxReverseAngle.Visible = false;

			this.buttonCornerNone.Visible = false;
			this.buttonCornerL1.Visible = false;
			this.buttonCornerL2.Visible = false;
			this.buttonCornerCut.Visible = false;

			if (radioType == 2)
				label4.Visible = true;
			else
				label4.Visible = false;

			//リピートコーナー位置設定
			#region リピートコーナー位置設定
			int basewidthmm = this.cornerButtonBaseLeft;
			// Positions are reset from the base on every call: None at base, L1 at +24, L2 at +48
			// and Cut at +72, all DPI-scaled. The left shifts below are relative, so without this
			// reset repeated calls would keep moving the buttons left.
			buttonCornerNone.Left = basewidthmm;
			int basewidthL1 = DpiHelper.ToDevice(24) + basewidthmm;
			this.buttonCornerL1.Left = basewidthL1;
			int basewidthL2 = DpiHelper.ToDevice(48) + basewidthmm;
			this.buttonCornerL2.Left = basewidthL2;
			int basewidthcut = DpiHelper.ToDevice(72) + basewidthmm;
			this.buttonCornerCut.Left = basewidthcut;
			#endregion
				//角度アイコンをセット
			#region 角度アイコンをセット
			this.buttonRotate0.ButtonImageKey = panelStyle.GetAngleIconKey(0);
			this.buttonRotate90.ButtonImageKey = panelStyle.GetAngleIconKey(90);
			this.buttonRotate180.ButtonImageKey = panelStyle.GetAngleIconKey(180);
			this.buttonRotate270.ButtonImageKey = panelStyle.GetAngleIconKey(270);
			#endregion
				//軸形状アイコンをセット
			#region 軸形状アイコンをセット
			this.buttonAlignVTop.Image =
				 panelStyle.GetAngleAxisIcon(ValleLia.Drawing.Text.Alignment.Top);
			this.buttonAlignVCenter.Image =
				 panelStyle.GetAngleAxisIcon(ValleLia.Drawing.Text.Alignment.Center);
			this.buttonAlignVBottom.Image =
				 panelStyle.GetAngleAxisIcon(ValleLia.Drawing.Text.Alignment.Bottom);
			#endregion

			// Each shape type shows its own set of rotation buttons and, in mode 2 only, its
			// corner buttons. The shown corner buttons are shifted so the first one lands at the
			// base position.
			switch (steeltype)
			{
				//H型鋼
				case 1:
					this.buttonRotate0.Visible = true;
					this.buttonRotate90.Visible = true;
					if (radioType == 2)
					{
						this.buttonCornerL1.Visible = true;
						this.buttonCornerL2.Visible = true;
						// In this case L1 moves from base+24 to base and L2 from base+48 to
						// base+24, closing the gap left by the hidden None button.
						int x = this.buttonCornerL1.Left - DpiHelper.ToDevice(24);
						this.buttonCornerL1.Left = x;
						int x1 = this.buttonCornerL2.Left - DpiHelper.ToDevice(24);
						this.buttonCornerL2.Left = x1;
					}
					break;
				case 2:
					this.buttonRotate0.Visible = true;
					this.buttonRotate90.Visible = true;
					this.buttonRotate180.Visible = true;
					this.buttonRotate270.Visible = true;
					this.checkBoxReverseAngle.Visible = true;
					if (radioType == 2)
					{
						this.buttonCornerCut.Visible = true;
						// Cut moves from base+72 to base (72 - 72), so it takes the first slot
						// when it is the only corner button shown.
						int x = this.buttonCornerCut.Left - DpiHelper.ToDevice(72);
						this.buttonCornerCut.Left = x;
					}
					break;
				case 3:
					this.buttonRotate0.Visible = true;
					this.buttonRotate90.Visible = true;
					this.buttonRotate180.Visible = true;
					this.buttonRotate270.Visible = true;
					if (radioType == 2)
					{
						this.buttonCornerCut.Visible = true;
						int x = this.buttonCornerCut.Left - DpiHelper.ToDevice(72);
						this.buttonCornerCut.Left = x;
					}
					break;
				case 4:
					this.buttonRotate0.Visible = true;
					this.buttonRotate90.Visible = true;
					this.buttonRotate180.Visible = true;
					this.buttonRotate270.Visible = true;
					if (radioType == 2)
					{
						this.buttonCornerCut.Visible = true;
						int x = this.buttonCornerCut.Left - DpiHelper.ToDevice(72);
						this.buttonCornerCut.Left = x;
					}
					break;
				case 5:
					this.buttonRotate0.Visible = true;
					this.buttonRotate90.Visible = true;
					this.buttonRotate180.Visible = true;
					this.buttonRotate270.Visible = true;
					if (radioType == 2)
					{
						this.buttonCornerNone.Visible = true;
					}
					break;
				case 6:
					this.buttonRotate0.Visible = true;
					this.buttonRotate90.Visible = true;
					if (radioType == 2)
					{
						this.buttonCornerNone.Visible = true;
					}
					break;
				case 7:
					this.buttonRotate0.Visible = true;
					this.buttonRotate90.Visible = true;
					if (radioType == 2)
					{
						this.buttonCornerCut.Visible = true;
						int x = this.buttonCornerCut.Left - DpiHelper.ToDevice(72);
						this.buttonCornerCut.Left = x;
					}
					break;
				case 8:
					this.buttonRotate0.Visible = true;
					this.buttonRotate90.Visible = true;
					if (radioType == 2)
					{
						this.buttonCornerNone.Visible = true;
					}
					break;
				case 9:
					this.buttonRotate0.Visible = true;
					if (radioType == 2)
					{
						this.buttonCornerNone.Visible = true;
					}
					break;
				case 10:
					this.buttonRotate0.Visible = true;
					this.buttonRotate90.Visible = true;
					if (radioType == 2)
					{
						this.buttonCornerCut.Visible = true;
						int x = this.buttonCornerCut.Left - DpiHelper.ToDevice(72);
						this.buttonCornerCut.Left = x;
					}
					break;
				case 11:
					this.buttonRotate0.Visible = true;
					this.buttonRotate90.Visible = true;
					this.buttonRotate180.Visible = true;
					this.buttonRotate270.Visible = true;
					if (radioType == 2)
					{
						this.buttonCornerCut.Visible = true;
						int x = this.buttonCornerCut.Left - DpiHelper.ToDevice(72);
						this.buttonCornerCut.Left = x;
					}
					break;
			}
		}

		/// <summary>
		/// 型鋼の形状変更
		/// </summary>
		private void flatComboBoxSteelType_SelectedChanged(object sender, System.EventArgs e)
		{
			if (!bStarted) return;

			// Converts the 0-based combo index back to the 1-based typeFlag; see InitParam.
			int l = flatComboBoxSteelType.Selected + 1;
			panelContent.SetSteelType(l);
			
			//折線モード設定
			switch(panelContent.typeFlag)
			{
				case 8:
				case 9:
				case 10:
					checkBoxHaveBrokenLine.Enabled = false;
					break;
				default:
					checkBoxHaveBrokenLine.Enabled = true;
					break;
			}

			//リストボックス再設定
			var sc = panelContent.GetSteelSizeItems();
			string[] items = new string[sc.Count];
			sc.CopyTo(items, 0);
			comboBoxSize.Items.Clear();
			((System.Collections.ArrayList)comboBoxSize.Items).AddRange(items);

			//イベント発生防止の為フラグセット
			this.bStarted = false;
			this.comboBoxSize.SelectedIndex = panelContent.SelectedSize;
			this.bStarted = true;

			// The setters run again so the buttons match panelStyle after the type change.
			// ConnectDrawing then locks or unlocks the rotation buttons.
			AngleAxis = panelStyle.AngleAxis;
			CornerType = panelStyle.CornerType;
			BaseAlignment = panelStyle.BaseAlignment;
			ConnectDrawing = panelContent.ConnectDrawing;
			SetRadioTypeIcons();

			CommandOperation.RepeatTemp();
		}

		/// <summary>
		/// 型鋼の寸法選択が変更
		/// </summary>
		private void comboBoxSize_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!bStarted) return;

			// The new index is stored in panelContent and the icons are refreshed.
			panelContent.SelectedSize = comboBoxSize.SelectedIndex;
			SetRadioTypeIcons();
			CommandOperation.RepeatTemp();
		}

		/// <summary>
		/// 折線チェック
		/// </summary>
		private void checkBoxHaveBrokenLine_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!bStarted) return;

			// Not reached while bStarted is false, so the initial value set in InitParam is not
			// written back.
			panelContent.Checked = checkBoxHaveBrokenLine.Checked;
			CommandOperation.RepeatTemp();
		}

		/// <summary>
		/// ラジオタイプ変更
		/// </summary>
		private void radioTypeComboBox_SelectedChanged(object sender, System.EventArgs e)
		{
			if (!bStarted) return;

			// The combo index is stored as the mode first, because the setters and
			// SetRadioTypeIcons below read panelStyle.RadioType to lay out the controls.
			panelStyle.RadioType = radioTypeComboBox.Selected;
			AngleAxis = panelStyle.AngleAxis;
			CornerType = panelStyle.CornerType;
			BaseAlignment = panelStyle.BaseAlignment;
			ConnectDrawing = panelContent.ConnectDrawing;
			SetRadioTypeIcons();
			CommandOperation.RepeatTemp();
		}

		/// <summary>
		/// 角度0°選択
		/// </summary>
		private void buttonRotate0_Click(object sender, System.EventArgs e)
		{
			if (!bStarted) return;

			// With a reversed axis the stored angle is the button angle plus 90, so the AngleAxis
			// setter's minus-90 step checks this same button. See buttonRotate270_Click for the
			// wrap-around.
			if ( panelStyle.ReverseAxis )
			{
				AngleAxis = 90;
			}
			else
				AngleAxis = 0;
			CommandOperation.RepeatTemp();
		}

		/// <summary>
		/// 角度90°選択
		/// </summary>
		private void buttonRotate90_Click(object sender, System.EventArgs e)
		{
			if (!bStarted) return;
			if ( panelStyle.ReverseAxis )
			{
				AngleAxis = 180;
			}
			else
				AngleAxis = 90;
			CommandOperation.RepeatTemp();
		}

		/// <summary>
		/// 角度180°選択
		/// </summary>
		private void buttonRotate180_Click(object sender, System.EventArgs e)
		{
			if (!bStarted) return;
			if ( panelStyle.ReverseAxis )
			{
				AngleAxis = 270;
			}
			else
				AngleAxis = 180;
			CommandOperation.RepeatTemp();
		}

		/// <summary>
		/// 角度270°選択
		/// </summary>
		private void buttonRotate270_Click(object sender, System.EventArgs e)
		{
			if (!bStarted) return;
			if ( panelStyle.ReverseAxis )
			{
				// 270 plus 90 wraps to 0. The AngleAxis setter turns 0 into -90 under a reversed
				// axis, and its negative branch checks buttonRotate270.
				AngleAxis = 0;
			}
			else
				AngleAxis = 270;
			CommandOperation.RepeatTemp();
		}

		/// <summary>
		/// 軸の方向反転チェック
		/// </summary>
		private void checkBoxReverseAngle_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!bStarted) return;
			// Only the icons are refreshed here. AngleAxis is not set again, so the checked
			// rotation button stays where it was while its icons change.
			panelStyle.ReverseAxis = checkBoxReverseAngle.Checked;
			SetRadioTypeIcons();
			CommandOperation.RepeatTemp();

		}

		/// <summary>
		/// 形状参照高さチェック
		/// </summary>
		private void checkBoxHeight_CheckedChanged(object sender, System.EventArgs e)
		{
			// These run before the bStarted check, so the height inputs also follow the checkbox
			// while InitParam is setting it.
			textBoxHeight.Enabled = checkBoxHeight.Checked;
			flatComboBoxFL.Enabled = checkBoxHeight.Checked;
			if (!bStarted) return;

			panelStyle.HeightEnable = checkBoxHeight.Checked;
			CommandOperation.RepeatTemp();
		}

		private void buttonAlignHCenter_Click(object sender, System.EventArgs e)
		{
			if(!bStarted) return;
			// The vertical part of the alignment is kept and only the horizontal part changes. For
			// example, LeftBottom becomes Bottom. If the alignment is already centred
			// horizontally, no case matches and it stays as it is, but RepeatTemp still runs.
			switch(BaseAlignment)
			{
				case Alignment.RightBottom:
				case Alignment.LeftBottom:	this.BaseAlignment = Alignment.Bottom;		break;
				case Alignment.Right:
				case Alignment.Left:		this.BaseAlignment = Alignment.Center;		break;
				case Alignment.RightTop:
				case Alignment.LeftTop:		this.BaseAlignment = Alignment.Top;			break;
			}
			ValleLia.Application.CommandOperation.RepeatTemp();
		}

		private void buttonAlignHLeft_Click(object sender, System.EventArgs e)
		{
			if(!bStarted) return;
			// Moves the alignment to the left column and keeps its row. For example, Center
			// becomes Left. Values already in the left column are left unchanged.
			switch(BaseAlignment)
			{
				case Alignment.RightBottom:
				case Alignment.Bottom:		this.BaseAlignment = Alignment.LeftBottom;	break;
				case Alignment.Right:
				case Alignment.Center:		this.BaseAlignment = Alignment.Left;		break;
				case Alignment.RightTop:
				case Alignment.Top:			this.BaseAlignment = Alignment.LeftTop;		break;
			}
			ValleLia.Application.CommandOperation.RepeatTemp();
		}

		private void buttonAlignHRight_Click(object sender, System.EventArgs e)
		{
			if(!bStarted) return;
			// Moves the alignment to the right column and keeps its row. For example, Top becomes
			// RightTop.
			switch(BaseAlignment)
			{
				case Alignment.LeftBottom:
				case Alignment.Bottom:		this.BaseAlignment = Alignment.RightBottom;	break;
				case Alignment.Left:
				case Alignment.Center:		this.BaseAlignment = Alignment.Right;		break;
				case Alignment.LeftTop:
				case Alignment.Top:			this.BaseAlignment = Alignment.RightTop;	break;
			}
			ValleLia.Application.CommandOperation.RepeatTemp();
		}

		private void buttonAlignVCenter_Click(object sender, System.EventArgs e)
		{
			if(!bStarted) return;
			// Moves the alignment to the middle row and keeps its column. For example, RightTop
			// becomes Right.
			switch(BaseAlignment)
			{
				case Alignment.LeftBottom:
				case Alignment.LeftTop:		this.BaseAlignment = Alignment.Left;		break;
				case Alignment.Bottom:
				case Alignment.Top:			this.BaseAlignment = Alignment.Center;		break;
				case Alignment.RightBottom:
				case Alignment.RightTop:	this.BaseAlignment = Alignment.Right;		break;
			}
			ValleLia.Application.CommandOperation.RepeatTemp();
		}

		private void buttonAlignVTop_Click(object sender, System.EventArgs e)
		{
			if(!bStarted) return;
			// Moves the alignment to the top row and keeps its column. For example, Bottom becomes
			// Top.
			switch(BaseAlignment)
			{
				case Alignment.LeftBottom:
				case Alignment.Left:		this.BaseAlignment = Alignment.LeftTop;		break;
				case Alignment.Bottom:
				case Alignment.Center:		this.BaseAlignment = Alignment.Top;			break;
				case Alignment.RightBottom:
				case Alignment.Right:		this.BaseAlignment = Alignment.RightTop;	break;
			}
			ValleLia.Application.CommandOperation.RepeatTemp();
		}

		private void buttonAlignVBottom_Click(object sender, System.EventArgs e)
		{
			if(!bStarted) return;
			// Moves the alignment to the bottom row and keeps its column. For example, Left
			// becomes LeftBottom.
			switch(BaseAlignment)
			{
				case Alignment.LeftTop:
				case Alignment.Left:		this.BaseAlignment = Alignment.LeftBottom;	break;
				case Alignment.Top:
				case Alignment.Center:		this.BaseAlignment = Alignment.Bottom;		break;
				case Alignment.RightTop:
				case Alignment.Right:		this.BaseAlignment = Alignment.RightBottom;	break;
			}
			ValleLia.Application.CommandOperation.RepeatTemp();
		}

		private void buttonAlignDepth_Click(object sender, System.EventArgs e)
		{
			if(!bStarted) return;
			// "buttonAlignDepth" is 16 characters long, so the rest of the name is the Alignment
			// member. For example, buttonAlignDepthRightBottom gives "RightBottom".
			string key = (sender as Control).Name.Substring(16);
			BaseAlignment = StringConvert.ToEnum<ValleLia.Drawing.Text.Alignment>(key);
			ValleLia.Application.CommandOperation.RepeatTemp();
		}

		private void buttonCornerNone_Click(object sender, System.EventArgs e)
		{
			if (!bStarted) return;
			// The CornerType setter checks this button, clears the other three and stores the
			// value in panelStyle.
			CornerType = 0;
			ValleLia.Application.CommandOperation.RepeatTemp();
		}

		private void buttonCornerL1_Click(object sender, System.EventArgs e)
		{
			if (!bStarted) return;
			CornerType = 1;
			ValleLia.Application.CommandOperation.RepeatTemp();
		}

		private void buttonCornerL2_Click(object sender, System.EventArgs e)
		{
			if(!bStarted) return;
			CornerType = 2;
			ValleLia.Application.CommandOperation.RepeatTemp();
		}

		private void buttonCornerCut_Click(object sender, System.EventArgs e)
		{
			if (!bStarted) return;
			CornerType = 3;
			ValleLia.Application.CommandOperation.RepeatTemp();
		}

		private void textBoxHeight_TextChanged(object sender, System.EventArgs e)
		{
			if(!bStarted) return;
			// The value is stored as the text box's parsed ValueDouble, not the raw text.
			this.panelStyle.FloorHeight = textBoxHeight.ValueDouble;
			ValleLia.Application.CommandOperation.RepeatTemp();
		}

		private void textBoxHeight2_TextChanged(object sender, System.EventArgs e)
		{
			if(!bStarted) return;
			// Stored separately from FloorHeight; this box is visible only in placement mode 1.
			this.panelStyle.FloorHeight2 = textBoxHeight2.ValueDouble;
			ValleLia.Application.CommandOperation.RepeatTemp();
		}

		private void flatComboBoxFL_SelectedChanged(object sender, System.EventArgs e)
		{
			if(!bStarted) return;
			// The list index is stored as it is; SetFloorComboBox shows how it relates to the
			// floor number.
			this.panelStyle.SelectedFloor = flatComboBoxFL.Selected;
			ValleLia.Application.CommandOperation.RepeatTemp();
		}

		//--------------------------------------------------------------

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// When disposing is true, components is disposed if present, and the finally block
			// makes sure the base control is disposed even if that throws.
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
	}
}
