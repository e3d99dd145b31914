/*
 * Builds the context panel for creating light gauge steel members. It mirrors settings held by two
 * shared objects: a panel content object holds the steel type, size list and broken-line flag, and
 * a style object holds the radio type, rotation angle, base alignment, height flag, floor heights
 * and selected floor. User changes are written back to these objects. The constructor runs
 * InitializeComponent, fills the controls in InitParam, and only then sets bStarted. The change
 * handlers check that flag before writing, so events raised while controls are being filled are
 * ignored, and each write is followed by CommandOperation.RepeatTemp. SetRadioTypeIcons recomputes
 * which alignment, rotation and height controls are visible, and runs again after angle,
 * alignment, type and size changes. The steel type is chosen in a drop-down opened by the mode
 * button, and its DropDownClosed event brings the new type back and rebuilds the size list.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// A UserControl that keeps no settings of its own beyond layout. The values it shows live in
    /// panelContent and panelStyle, which the constructor receives and which this control reads and
    /// writes.
    /// </summary>
    public class LightGaugeSteelCreateContextPanel
        : UserControl, IMoveFocusByEnterKey
    {
        private Label labelSize;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxSize;
        private CheckBox checkBoxHaveBrokenLine;
        private GroupBox groupBox1;
        private FlatButton buttonAlignDepthRightBottom;
        private FlatButton buttonAlignDepthCenter;
        private FlatButton buttonAlignDepthBottom;
        private FlatButton buttonAlignDepthLeftTop;
        private FlatButton buttonAlignDepthLeftBottom;
        private FlatButton buttonAlignDepthTop;
        private FlatButton buttonAlignDepthRight;
        private FlatButton buttonAlignDepthRightTop;
        private FlatButton buttonAlignDepthLeft;
        private FlatComboBox radioTypeComboBox;
        private CheckBox checkBoxHeight;
        private FlatButton buttonRotate270;
        private FlatButton buttonRotate180;
        private FlatButton buttonRotate90;
        private FlatButton buttonRotate0;
        private Label label3;
        private Label label2;
        private FlatButton buttonAlignHRight;
        private FlatButton buttonAlignHCenter;
        private FlatButton buttonAlignHLeft;
        private TextBoxWithHeadline textBoxHeight2;
        private Label label1;
        private FlatComboBox flatComboBoxFL;
        private TextBoxWithHeadline textBoxHeight;
        private FlatButton buttonAlignVBottom;
        private FlatButton buttonAlignVCenter;
        private FlatButton buttonAlignVTop;
        private Label label5;
        private FlatButton buttonMode;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// False until InitParam has filled every control. Handlers that push values into
        /// panelContent or panelStyle skip their work while it is false. OnDropDownClosed clears it
        /// briefly, for the same reason, while it resets the size selection.
        /// </summary>
        private bool bStarted = false;

        /// <summary>
        /// Shared with the caller. It supplies the steel type, size items, selected size and
        /// broken-line flag, and receives changes to them.
        /// </summary>
        private LightGaugeSteelCreatePanel panelContent;
        /// <summary>
        /// Shared with the caller. It holds the radio type, rotation angle, base alignment, height
        /// settings and selected floor. It also supplies the icon keys and images for the rotation
        /// and vertical alignment buttons.
        /// </summary>
        private LightGaugeSteelCreateAnglePanel panelStyle;
        /// <summary>
        /// A new drop-down is created on each mode button click. It is set to null in
        /// OnDropDownClosed after its chosen type has been applied.
        /// </summary>
        private LightGaugeSteelCreateStylePanelDropDown dlg;
        /// <summary>
        /// May be null; SetFloorComboBox then leaves the floor list empty.
        /// </summary>
        private FloorHeightSetting floorHeightSetting;
        /// <summary>
        /// The designer position of the floor combo box, captured before InitParam runs.
        /// SetRadioTypeIcons moves the box left from this value and back again, and measuring from
        /// this value each time avoids drift.
        /// </summary>
        private int comboBoxFLBaseLeft;

        public LightGaugeSteelCreateContextPanel(
            LightGaugeSteelCreatePanel panelContent,
            LightGaugeSteelCreateAnglePanel panelStyle,
            FloorHeightSetting floorHeightSetting)
        {
            // If any setup step throws, the partly built control is disposed and the exception is
            // rethrown, so the caller gets the error instead of a half-built control.
            try
            {
                // この呼び出しは、Windows フォーム デザイナで必要です。
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                this.panelContent = panelContent;
                this.panelStyle = panelStyle;
                this.floorHeightSetting = floorHeightSetting;

                comboBoxFLBaseLeft = this.flatComboBoxFL.Left;
                groupBox1.Left = 6;

                // Must come after the three fields above are assigned, since InitParam and the
                // methods it calls read all of them.
                InitParam();
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LightGaugeSteelCreateContextPanel));
            this.labelSize = new System.Windows.Forms.Label();
            this.comboBoxSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.checkBoxHaveBrokenLine = new System.Windows.Forms.CheckBox();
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
            this.buttonMode = new ValleLia.Forms.Controls.FlatButton();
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
            this.comboBoxSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSize.Name = "comboBoxSize";
            this.comboBoxSize.SelectedIndexChanged += new System.EventHandler(this.comboBoxSize_SelectedIndexChanged);
            // 
            // checkBoxHaveBrokenLine
            // 
            resources.ApplyResources(this.checkBoxHaveBrokenLine, "checkBoxHaveBrokenLine");
            this.checkBoxHaveBrokenLine.Name = "checkBoxHaveBrokenLine";
            this.checkBoxHaveBrokenLine.UseVisualStyleBackColor = true;
            this.checkBoxHaveBrokenLine.CheckedChanged += new System.EventHandler(this.checkBoxHaveBrokenLine_CheckedChanged);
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
            this.buttonAlignDepthRightBottom.Click += new System.EventHandler(this.buttonAlignDepth_Click);
            // 
            // buttonAlignDepthCenter
            // 
            resources.ApplyResources(this.buttonAlignDepthCenter, "buttonAlignDepthCenter");
            this.buttonAlignDepthCenter.ButtonImageKey = "SteelAlignVCenter";
            this.buttonAlignDepthCenter.Name = "buttonAlignDepthCenter";
            this.buttonAlignDepthCenter.ShowImage = true;
            this.buttonAlignDepthCenter.ShowText = false;
            this.buttonAlignDepthCenter.Click += new System.EventHandler(this.buttonAlignDepth_Click);
            // 
            // buttonAlignDepthBottom
            // 
            resources.ApplyResources(this.buttonAlignDepthBottom, "buttonAlignDepthBottom");
            this.buttonAlignDepthBottom.ButtonImageKey = "SteelAlignVBottom";
            this.buttonAlignDepthBottom.Name = "buttonAlignDepthBottom";
            this.buttonAlignDepthBottom.ShowImage = true;
            this.buttonAlignDepthBottom.ShowText = false;
            this.buttonAlignDepthBottom.Click += new System.EventHandler(this.buttonAlignDepth_Click);
            // 
            // buttonAlignDepthLeftTop
            // 
            resources.ApplyResources(this.buttonAlignDepthLeftTop, "buttonAlignDepthLeftTop");
            this.buttonAlignDepthLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
            this.buttonAlignDepthLeftTop.Name = "buttonAlignDepthLeftTop";
            this.buttonAlignDepthLeftTop.ShowImage = true;
            this.buttonAlignDepthLeftTop.ShowText = false;
            this.buttonAlignDepthLeftTop.Click += new System.EventHandler(this.buttonAlignDepth_Click);
            // 
            // buttonAlignDepthLeftBottom
            // 
            resources.ApplyResources(this.buttonAlignDepthLeftBottom, "buttonAlignDepthLeftBottom");
            this.buttonAlignDepthLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
            this.buttonAlignDepthLeftBottom.Name = "buttonAlignDepthLeftBottom";
            this.buttonAlignDepthLeftBottom.ShowImage = true;
            this.buttonAlignDepthLeftBottom.ShowText = false;
            this.buttonAlignDepthLeftBottom.Click += new System.EventHandler(this.buttonAlignDepth_Click);
            // 
            // buttonAlignDepthTop
            // 
            resources.ApplyResources(this.buttonAlignDepthTop, "buttonAlignDepthTop");
            this.buttonAlignDepthTop.ButtonImageKey = "SteelAlignVTop";
            this.buttonAlignDepthTop.Name = "buttonAlignDepthTop";
            this.buttonAlignDepthTop.ShowImage = true;
            this.buttonAlignDepthTop.ShowText = false;
            this.buttonAlignDepthTop.Click += new System.EventHandler(this.buttonAlignDepth_Click);
            // 
            // buttonAlignDepthRight
            // 
            resources.ApplyResources(this.buttonAlignDepthRight, "buttonAlignDepthRight");
            this.buttonAlignDepthRight.ButtonImageKey = "SteelAlignVRight";
            this.buttonAlignDepthRight.Name = "buttonAlignDepthRight";
            this.buttonAlignDepthRight.ShowImage = true;
            this.buttonAlignDepthRight.ShowText = false;
            this.buttonAlignDepthRight.Click += new System.EventHandler(this.buttonAlignDepth_Click);
            // 
            // buttonAlignDepthRightTop
            // 
            resources.ApplyResources(this.buttonAlignDepthRightTop, "buttonAlignDepthRightTop");
            this.buttonAlignDepthRightTop.ButtonImageKey = "SteelAlignVRightTop";
            this.buttonAlignDepthRightTop.Name = "buttonAlignDepthRightTop";
            this.buttonAlignDepthRightTop.ShowImage = true;
            this.buttonAlignDepthRightTop.ShowText = false;
            this.buttonAlignDepthRightTop.Click += new System.EventHandler(this.buttonAlignDepth_Click);
            // 
            // buttonAlignDepthLeft
            // 
            resources.ApplyResources(this.buttonAlignDepthLeft, "buttonAlignDepthLeft");
            this.buttonAlignDepthLeft.ButtonImageKey = "SteelAlignVLeft";
            this.buttonAlignDepthLeft.Name = "buttonAlignDepthLeft";
            this.buttonAlignDepthLeft.ShowImage = true;
            this.buttonAlignDepthLeft.ShowText = false;
            this.buttonAlignDepthLeft.Click += new System.EventHandler(this.buttonAlignDepth_Click);
            // 
            // radioTypeComboBox
            // 
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.DropDownStyle = ((ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags)(ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.ReadOnly));
            this.radioTypeComboBox.FlatStyle = false;
            this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "SteelHorizon",
        "SteelVertical"};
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
            this.buttonRotate270.Click += new System.EventHandler(this.buttonRotate270_Click);
            // 
            // buttonRotate180
            // 
            resources.ApplyResources(this.buttonRotate180, "buttonRotate180");
            this.buttonRotate180.Name = "buttonRotate180";
            this.buttonRotate180.ShowImage = true;
            this.buttonRotate180.ShowText = false;
            this.buttonRotate180.Click += new System.EventHandler(this.buttonRotate180_Click);
            // 
            // buttonRotate90
            // 
            resources.ApplyResources(this.buttonRotate90, "buttonRotate90");
            this.buttonRotate90.Name = "buttonRotate90";
            this.buttonRotate90.ShowImage = true;
            this.buttonRotate90.ShowText = false;
            this.buttonRotate90.Click += new System.EventHandler(this.buttonRotate90_Click);
            // 
            // buttonRotate0
            // 
            resources.ApplyResources(this.buttonRotate0, "buttonRotate0");
            this.buttonRotate0.Name = "buttonRotate0";
            this.buttonRotate0.ShowImage = true;
            this.buttonRotate0.ShowText = false;
            this.buttonRotate0.Click += new System.EventHandler(this.buttonRotate0_Click);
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
            this.buttonAlignHRight.Click += new System.EventHandler(this.buttonAlignHRight_Click);
            // 
            // buttonAlignHCenter
            // 
            resources.ApplyResources(this.buttonAlignHCenter, "buttonAlignHCenter");
            this.buttonAlignHCenter.ButtonImageKey = "SteelAlignCenter";
            this.buttonAlignHCenter.Name = "buttonAlignHCenter";
            this.buttonAlignHCenter.ShowImage = true;
            this.buttonAlignHCenter.ShowText = false;
            this.buttonAlignHCenter.Click += new System.EventHandler(this.buttonAlignHCenter_Click);
            // 
            // buttonAlignHLeft
            // 
            resources.ApplyResources(this.buttonAlignHLeft, "buttonAlignHLeft");
            this.buttonAlignHLeft.ButtonImageKey = "SteelAlignLeft";
            this.buttonAlignHLeft.Name = "buttonAlignHLeft";
            this.buttonAlignHLeft.ShowImage = true;
            this.buttonAlignHLeft.ShowText = false;
            this.buttonAlignHLeft.Click += new System.EventHandler(this.buttonAlignHLeft_Click);
            // 
            // textBoxHeight2
            // 
            resources.ApplyResources(this.textBoxHeight2, "textBoxHeight2");
            this.textBoxHeight2.Name = "textBoxHeight2";
            this.textBoxHeight2.ValueType = ValleLia.Forms.Controls.ValueType.Float;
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
            this.textBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Float;
            this.textBoxHeight.TextChanged += new System.EventHandler(this.textBoxHeight_TextChanged);
            // 
            // buttonAlignVBottom
            // 
            resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
            this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
            this.buttonAlignVBottom.Name = "buttonAlignVBottom";
            this.buttonAlignVBottom.ShowImage = true;
            this.buttonAlignVBottom.ShowText = false;
            this.buttonAlignVBottom.Click += new System.EventHandler(this.buttonAlignVBottom_Click);
            // 
            // buttonAlignVCenter
            // 
            resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
            this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
            this.buttonAlignVCenter.Name = "buttonAlignVCenter";
            this.buttonAlignVCenter.ShowImage = true;
            this.buttonAlignVCenter.ShowText = false;
            this.buttonAlignVCenter.Click += new System.EventHandler(this.buttonAlignVCenter_Click);
            // 
            // buttonAlignVTop
            // 
            resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
            this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
            this.buttonAlignVTop.Name = "buttonAlignVTop";
            this.buttonAlignVTop.ShowImage = true;
            this.buttonAlignVTop.ShowText = false;
            this.buttonAlignVTop.Click += new System.EventHandler(this.buttonAlignVTop_Click);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // buttonMode
            // 
            resources.ApplyResources(this.buttonMode, "buttonMode");
            this.buttonMode.DropDownButton = true;
            this.buttonMode.FlatStyle = false;
            this.buttonMode.LargeImage = true;
            this.buttonMode.Name = "buttonMode";
            this.buttonMode.ShowImage = true;
            this.buttonMode.Vertical = true;
            this.buttonMode.Click += new System.EventHandler(this.buttonMode_ButtonClick);
            // 
            // LightGaugeSteelCreateContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonMode);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.buttonAlignVBottom);
            this.Controls.Add(this.buttonAlignVCenter);
            this.Controls.Add(this.buttonAlignVTop);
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
            this.Name = "LightGaugeSteelCreateContextPanel";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Adds both height text boxes to the Enter-key focus list under the same group number 0,
        /// with textBoxHeight first.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.textBoxHeight, 0);
            list.Add(this.textBoxHeight2, 0);
        }

        /// <summary>
        /// Write-only. It stores the angle in panelStyle and checks at most one rotation button.
        /// The values 0, 90, 180 and 270 check their own button, and any negative value checks the
        /// 270 button. Any other positive value, such as 45, leaves all four unchecked. It ends
        /// with SetRadioTypeIcons, because which rotation buttons are visible depends on the steel
        /// type.
        /// </summary>
        private double AngleAxis
        {
            set
            {
                this.panelStyle.AngleAxis = value;
                buttonRotate0.Checked = false;
                buttonRotate90.Checked = false;
                buttonRotate180.Checked = false;
                buttonRotate270.Checked = false;
                if (value >= 0)
                {
                    if (value == 0)
                        buttonRotate0.Checked = true;
                    else if (value == 90)
                        buttonRotate90.Checked = true;
                    else if (value == 180)
                        buttonRotate180.Checked = true;
                    else if (value == 270)
                        buttonRotate270.Checked = true;
                }
                else
                {
                    buttonRotate270.Checked = true;
                }
                SetRadioTypeIcons();
                return;
            }
        }

        /// <summary>
        /// The setter clears all fifteen alignment buttons, then checks one depth button plus the
        /// matching horizontal and vertical buttons, so the two button sets agree. The getter reads
        /// only the horizontal and vertical buttons back.
        /// </summary>
        private Alignment BaseAlignment
        {
            set
            {
                buttonAlignHLeft.Checked = false;
                buttonAlignHCenter.Checked = false;
                buttonAlignHRight.Checked = false;
                buttonAlignVTop.Checked = false;
                buttonAlignVCenter.Checked = false;
                buttonAlignVBottom.Checked = false;
                buttonAlignDepthLeftTop.Checked = false;
                buttonAlignDepthTop.Checked = false;
                buttonAlignDepthRightTop.Checked = false;
                buttonAlignDepthLeft.Checked = false;
                buttonAlignDepthCenter.Checked = false;
                buttonAlignDepthRight.Checked = false;
                buttonAlignDepthLeftBottom.Checked = false;
                buttonAlignDepthBottom.Checked = false;
                buttonAlignDepthRightBottom.Checked = false;
                switch (value)
                {
                    case Alignment.LeftTop:
                    // Any value outside the nine cases shows as LeftTop on the buttons, but the
                    // value itself is still stored in panelStyle below.
                    default:
                        buttonAlignDepthLeftTop.Checked = true;
                        buttonAlignHLeft.Checked = true;
                        buttonAlignVTop.Checked = true;
                        break;
                    case Alignment.Top:
                        buttonAlignDepthTop.Checked = true;
                        buttonAlignHCenter.Checked = true;
                        buttonAlignVTop.Checked = true;
                        break;
                    case Alignment.RightTop:
                        buttonAlignDepthRightTop.Checked = true;
                        buttonAlignHRight.Checked = true;
                        buttonAlignVTop.Checked = true;
                        break;
                    case Alignment.Left:
                        buttonAlignDepthLeft.Checked = true;
                        buttonAlignHLeft.Checked = true;
                        buttonAlignVCenter.Checked = true;
                        break;
                    case Alignment.Center:
                        buttonAlignDepthCenter.Checked = true;
                        buttonAlignHCenter.Checked = true;
                        buttonAlignVCenter.Checked = true;
                        break;
                    case Alignment.Right:
                        buttonAlignDepthRight.Checked = true;
                        buttonAlignHRight.Checked = true;
                        buttonAlignVCenter.Checked = true;
                        break;
                    case Alignment.LeftBottom:
                        buttonAlignDepthLeftBottom.Checked = true;
                        buttonAlignHLeft.Checked = true;
                        buttonAlignVBottom.Checked = true;
                        break;
                    case Alignment.Bottom:
                        buttonAlignDepthBottom.Checked = true;
                        buttonAlignHCenter.Checked = true;
                        buttonAlignVBottom.Checked = true;
                        break;
                    case Alignment.RightBottom:
                        buttonAlignDepthRightBottom.Checked = true;
                        buttonAlignHRight.Checked = true;
                        buttonAlignVBottom.Checked = true;
                        break;
                }
                // Stored only after the buttons are set. SetRadioTypeIcons then refreshes
                // visibility and icons for the new alignment.
                this.panelStyle.BaseAlignment = value;
                SetRadioTypeIcons();
                return;
            }
            get
            {
                // Column first, then row. For example, with HRight and VBottom checked the result
                // is RightBottom. If neither side button is checked the column counts as center,
                // and if neither VTop nor VBottom is checked the row counts as center, so nothing
                // checked returns Center.
                if (buttonAlignHLeft.Checked == true)
                {
                    if (buttonAlignVTop.Checked == true)
                        return Alignment.LeftTop;
                    if (this.buttonAlignVBottom.Checked == true)
                        return Alignment.LeftBottom;
                    return Alignment.Left;
                }
                if (this.buttonAlignHRight.Checked == true)
                {
                    if (this.buttonAlignVTop.Checked == true)
                        return Alignment.RightTop;
                    if (this.buttonAlignVBottom.Checked == true)
                        return Alignment.RightBottom;
                    return Alignment.Right;
                }
                if (this.buttonAlignVTop.Checked == true)
                    return Alignment.Top;
                if (this.buttonAlignVBottom.Checked == true)
                    return Alignment.Bottom;
                return Alignment.Center;
            }
        }

        /// <summary>
        /// Fills every control from the shared objects in a fixed order. The floor list comes first
        /// so the later floor selection has items. Then come the mode button, broken-line flag,
        /// size list and size selection, radio type, angle, alignment, height fields and floor.
        /// Because bStarted is false throughout, the change events these assignments raise neither
        /// write back nor call RepeatTemp.
        /// </summary>
        private void InitParam()
        {
            SetFloorComboBox();
            groupBox1.Left = 4;
            SetButtonMode(this.panelContent.LightGaugeSteelType);
            checkBoxHaveBrokenLine.Checked = panelContent.Checked;
            {
                // The StringCollection is copied into a string array so it can be passed to
                // Items.AddRange in one call.
                StringCollection t = this.panelContent.GetLightGaugeSteelSizeItems();
                string[] tt = new string[t.Count];
                t.CopyTo(tt,0);
                comboBoxSize.Items.Clear();
                comboBoxSize.Items.AddRange(tt);
            }
            // Set after the list is rebuilt, so the index refers to the new items.
            comboBoxSize.SelectedIndex = this.panelContent.SelectedSize;

            this.radioTypeComboBox.Selected = this.panelStyle.RadioType;
            // Assigning through the properties, rather than setting buttons directly, updates the
            // button check states and icons from the stored values.
            AngleAxis = this.panelStyle.AngleAxis;
            this.BaseAlignment = this.panelStyle.BaseAlignment;

            this.checkBoxHeight.Checked = this.panelStyle.HeightEnable;
            this.textBoxHeight.ValueDouble = this.panelStyle.FloorHeight;
            this.textBoxHeight2.ValueDouble = this.panelStyle.FloorHeight2;
            this.flatComboBoxFL.Selected = this.panelStyle.SelectedFloor;

            checkBoxHaveBrokenLine.Enabled = true;

            // Runs once more after the height checkbox is loaded, because the enabled state of the
            // height box and floor list depends on it for radio types other than 1.
            this.SetRadioTypeIcons();
            this.bStarted = true;
        }

        /// <summary>
        /// Rebuilds the floor list from floorHeightSetting. With no setting, or with zero floors,
        /// the list stays empty.
        /// </summary>
        private void SetFloorComboBox()
        {
            // floorHeightSettingがnull(面積計算だとか）
            flatComboBoxFL.Items.Clear();
            if (floorHeightSetting != null &&
                floorHeightSetting.FloorCount > 0)
            {
                flatComboBoxFL.Items.AddRange(floorHeightSetting.GetNamesArray());
                int currentFloorNo = floorHeightSetting.CurrentFloorNo;
                if (currentFloorNo >= 0)
                {
                    // The selection index mirrors the floor number. With 5 floors, floor number 0
                    // selects index 4 and floor number 4 selects index 0. A negative current floor
                    // leaves the selection untouched.
                    int currentIndex = floorHeightSetting.FloorCount - currentFloorNo - 1;
                    flatComboBoxFL.Selected = currentIndex;
                }
            }
        }

        /// <summary>
        /// Syncs the radio type combo box from panelStyle, then shows one of two layouts. For radio
        /// type 1, the nine-button depth grid replaces the horizontal and vertical buttons, the
        /// height box and floor list are always enabled, and the second height box is shown. For
        /// any other type, the horizontal and vertical buttons are shown, the depth grid is hidden,
        /// and the height box and floor list follow checkBoxHeight.
        /// </summary>
        private void SetRadioTypeIcons()
        {
            int iComboIndex;
            iComboIndex = this.panelContent.LightGaugeSteelType;
            radioTypeComboBox.Selected = panelStyle.RadioType;
            if(radioTypeComboBox.Selected == 1)
            {
                label2.Visible = false;
                buttonAlignHCenter.Visible = false;
                buttonAlignHLeft.Visible = false;
                buttonAlignHRight.Visible = false;
                buttonAlignVCenter.Visible = false;
                buttonAlignVTop.Visible = false;
                buttonAlignVBottom.Visible = false;
                this.groupBox1.Visible = true;
                this.checkBoxHeight.Visible = false;

                textBoxHeight.Enabled = true;
                this.flatComboBoxFL.Enabled = true;

                textBoxHeight2.Visible = true;
                // Type 1 keeps the floor list at its designer position, while the other branch
                // shifts it left by a DPI-scaled offset. Both measure from comboBoxFLBaseLeft, so
                // switching back and forth does not accumulate.
                this.flatComboBoxFL.Left = comboBoxFLBaseLeft;
                this.label1.Visible = true;
                this.label5.Visible = true;
            }
            else
            {
                label2.Visible = true;
                buttonAlignHCenter.Visible = true;
                buttonAlignHLeft.Visible = true;
                buttonAlignHRight.Visible = true;
                buttonAlignVCenter.Visible = true;
                buttonAlignVTop.Visible = true;
                buttonAlignVBottom.Visible = true;
                this.groupBox1.Visible = false;
                this.checkBoxHeight.Visible = true;

                textBoxHeight.Enabled = checkBoxHeight.Checked;
                this.flatComboBoxFL.Enabled = checkBoxHeight.Checked;

                textBoxHeight2.Visible = false;
                this.flatComboBoxFL.Left = comboBoxFLBaseLeft - DpiHelper.ToDevice(98);
                this.label1.Visible = false;
                this.label5.Visible = false;
            }

            // All four rotation buttons are hidden and their icons reloaded from panelStyle. The
            // switch below then shows only the buttons the steel type allows.
            buttonRotate0.Visible = false;
            buttonRotate90.Visible = false;
            buttonRotate180.Visible = false;
            buttonRotate270.Visible = false;
            buttonRotate0.ButtonImageKey = this.panelStyle.GetAngleIconKey(0);
            buttonRotate90.ButtonImageKey = this.panelStyle.GetAngleIconKey(90);
            buttonRotate180.ButtonImageKey = this.panelStyle.GetAngleIconKey(180);
            buttonRotate270.ButtonImageKey = this.panelStyle.GetAngleIconKey(270);

            buttonAlignVTop.Image = panelStyle.GetAngleAxisIcon(Alignment.Top);
            buttonAlignVCenter.Image = panelStyle.GetAngleAxisIcon(Alignment.Center);
            buttonAlignVBottom.Image = panelStyle.GetAngleAxisIcon(Alignment.Bottom);

            // Types 1 to 5 and 7 show all four rotation buttons, and type 6 shows only 0 and 90.
            // Any other type value leaves all four hidden.
            switch (iComboIndex)
            {
                case 1: // Single bar
                    buttonRotate0.Visible = true;
                    buttonRotate90.Visible = true;
                    buttonRotate180.Visible = true;
                    buttonRotate270.Visible = true;
                    break;
                case 2: // Double bar
                    buttonRotate0.Visible = true;
                    buttonRotate90.Visible = true;
                    buttonRotate180.Visible = true;
                    buttonRotate270.Visible = true;
                    break;
                case 3: // Cチャンネル
                    buttonRotate0.Visible = true;
                    buttonRotate90.Visible = true;
                    buttonRotate180.Visible = true;
                    buttonRotate270.Visible = true;
                    break;
                case 4: // ランナー
                    buttonRotate0.Visible = true;
                    buttonRotate90.Visible = true;
                    buttonRotate180.Visible = true;
                    buttonRotate270.Visible = true;
                    break;
                case 5: // スタッドジョイント
                    buttonRotate0.Visible = true;
                    buttonRotate90.Visible = true;
                    buttonRotate180.Visible = true;
                    buttonRotate270.Visible = true;
                    break;
                case 6: // 角型スタッドジョイント
                    buttonRotate0.Visible = true;
                    buttonRotate90.Visible = true;
                    break;
                case 7: // 振れ止め
                    buttonRotate0.Visible = true;
                    buttonRotate90.Visible = true;
                    buttonRotate180.Visible = true;
                    buttonRotate270.Visible = true;
                    break;
            }
            return;
        }

        /// <summary>
        /// Runs when the mode drop-down closes, and only after initialization. It applies the
        /// chosen type to panelContent and reloads the size list for that type. It then restores
        /// the size selection with bStarted cleared, so comboBoxSize_SelectedIndexChanged neither
        /// writes the index back nor calls RepeatTemp a second time. Angle and alignment are then
        /// reassigned from panelStyle, so the buttons and icons match the new type.
        /// </summary>
        protected void OnDropDownClosed(Object sender, EventArgs e)
        {
            if (this.bStarted == true)
            {
                this.panelContent.SetLightGaugeSteelType(this.dlg.LightGaugeSteelTypeIndex);
                this.checkBoxHaveBrokenLine.Enabled = true;
                StringCollection t = this.panelContent.GetLightGaugeSteelSizeItems();
                string[] tt = new string[t.Count];
                t.CopyTo(tt,0);
                comboBoxSize.Items.Clear();
                comboBoxSize.Items.AddRange(tt);
                this.bStarted = false;
                comboBoxSize.SelectedIndex = this.panelContent.SelectedSize;
                this.bStarted = true;
                AngleAxis = this.panelStyle.AngleAxis;
                this.BaseAlignment = this.panelStyle.BaseAlignment;
                SetRadioTypeIcons();
                CommandOperation.RepeatTemp();
                if (dlg != null)
                {
                    SetButtonMode(this.dlg.LightGaugeSteelTypeIndex);
                }
                // Dropped so the next mode click builds a fresh drop-down.
                dlg = null;
            }
            return;
        }

        /// <summary>
        /// Sets the mode button's icon key and text for steel types 1 to 7. Any other value leaves
        /// the button as it was.
        /// </summary>
        private void SetButtonMode(int typeIndex)
        {
            switch (typeIndex)
            {
                case 1: // Single bar
                    buttonMode.ButtonImageKey = "Cmd.Architecture.LightGaugeSteelCreate.SBarType";
                    buttonMode.ButtonText = "Single bar";
                    break;
                case 2: // Double bar
                    buttonMode.ButtonImageKey = "Cmd.Architecture.LightGaugeSteelCreate.WBarType";
                    buttonMode.ButtonText = "Double bar";
                    break;
                case 3:
                    buttonMode.ButtonImageKey = "Cmd.Architecture.LightGaugeSteelCreate.CChannelType";
                    buttonMode.ButtonText = "Channel";
                    break;
                case 4:
                    buttonMode.ButtonImageKey = "Cmd.Architecture.LightGaugeSteelCreate.RunnerType";
                    buttonMode.ButtonText = "Runner";
                    break;
                case 5:
                    buttonMode.ButtonImageKey = "Cmd.Architecture.LightGaugeSteelCreate.StudType";
                    buttonMode.ButtonText = "Stud";
                    break;
                case 6:
                    buttonMode.ButtonImageKey = "Cmd.Architecture.LightGaugeSteelCreate.SStudType";
                    buttonMode.ButtonText = "Rectangle shaped stud";
                    break;
                case 7:
                    buttonMode.ButtonImageKey = "Cmd.Architecture.LightGaugeSteelCreate.AntiVibrarionType";
                    buttonMode.ButtonText = "Swing stopper";
                    break;
            }
        }

        /// <summary>
        /// Opens a new type drop-down below the mode button. The button bounds are converted to
        /// screen coordinates and passed, with the drop-down size, to GetDropDownBounds. The
        /// current type is preselected if it is 1 to 7; any other value leaves the drop-down's own
        /// default. The choice comes back through OnDropDownClosed.
        /// </summary>
        private void buttonMode_ButtonClick(object sender, EventArgs e)
        {
            dlg = new LightGaugeSteelCreateStylePanelDropDown();
            dlg.DropDownClosed += new EventHandler(this.OnDropDownClosed);
            Rectangle rDropDown;
            Size size = dlg.Size;
            Rectangle rButton = this.buttonMode.Bounds;
            rDropDown = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(rButton), size);
            dlg.Bounds = rDropDown;
            switch (panelContent.LightGaugeSteelType)
            {
                case 1:  // Single bar
                    dlg.LightGaugeSteelTypeIndex = 1;
                    break;
                case 2: // Double bar
                    dlg.LightGaugeSteelTypeIndex = 2;
                    break;
                case 3: // Cチャンネル
                    dlg.LightGaugeSteelTypeIndex = 3;
                    break;
                case 4: // ランナー
                    dlg.LightGaugeSteelTypeIndex = 4;
                    break;
                case 5: // スタッドジョイント
                    dlg.LightGaugeSteelTypeIndex = 5;
                    break;
                case 6: // 角型スタッドジョイント
                    dlg.LightGaugeSteelTypeIndex = 6;
                    break;
                case 7: // 振れ止め
                    dlg.LightGaugeSteelTypeIndex = 7;
                    break;
            }
            dlg.Show(this);
        }

        /// <summary>
        /// Stores the new size index and refreshes visibility, since the rotation buttons are
        /// recomputed there.
        /// </summary>
        private void comboBoxSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                this.panelContent.SelectedSize = comboBoxSize.SelectedIndex;
                this.SetRadioTypeIcons();
                CommandOperation.RepeatTemp();
            }
            return;
        }

        private void checkBoxHaveBrokenLine_CheckedChanged(Object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                // Copies the broken-line checkbox straight into panelContent.
                this.panelContent.Checked = checkBoxHaveBrokenLine.Checked;
                CommandOperation.RepeatTemp();
            }
            return;
        }

        /// <summary>
        /// After the radio type changes, angle and alignment are reassigned from panelStyle so that
        /// their button states and icons are redrawn for the new layout.
        /// </summary>
        private void radioTypeComboBox_SelectedChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                panelStyle.RadioType = this.radioTypeComboBox.Selected;
                AngleAxis = this.panelStyle.AngleAxis;
                BaseAlignment = this.panelStyle.BaseAlignment;
                this.SetRadioTypeIcons();
                CommandOperation.RepeatTemp();
            }
        }

        /// <summary>
        /// Each rotation button sets its own angle through AngleAxis, which also updates panelStyle
        /// and the check marks.
        /// </summary>
        private void buttonRotate0_Click(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                AngleAxis = 0;
                CommandOperation.RepeatTemp();
            }
            return;
        }

        private void buttonRotate90_Click(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                AngleAxis = 90;
                CommandOperation.RepeatTemp();
            }
            return;
        }

        private void buttonRotate180_Click(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                AngleAxis = 180;
                CommandOperation.RepeatTemp();
            }
            return;
        }

        private void buttonRotate270_Click(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                AngleAxis = 270;
                CommandOperation.RepeatTemp();
            }
            return;
        }

        private void checkBoxHeight_CheckedChanged(object sender, EventArgs e)
        {
            // The enabled state follows the checkbox even during initialization, so the assignment
            // in InitParam already sets it. Only the stored flag waits for bStarted.
            this.textBoxHeight.Enabled = checkBoxHeight.Checked;
            this.flatComboBoxFL.Enabled = checkBoxHeight.Checked;
            if (bStarted)
            {
                this.panelStyle.HeightEnable = checkBoxHeight.Checked;
                CommandOperation.RepeatTemp();
            }
        }

        /// <summary>
        /// Moves to the center column while keeping the current row. LeftBottom or RightBottom
        /// becomes Bottom, Left or Right becomes Center, and LeftTop or RightTop becomes Top.
        /// Values already in the center column are left alone, and RepeatTemp is called either way.
        /// </summary>
        private void buttonAlignHCenter_Click(object sender, EventArgs e)
        {
            if (bStarted)
            {
                switch (this.BaseAlignment)
                {
                    case Alignment.LeftBottom:
                    case Alignment.RightBottom:
                        this.BaseAlignment = Alignment.Bottom;
                        break;
                    case Alignment.Bottom:
                        break;
                    case Alignment.Left:
                    case Alignment.Right:
                        this.BaseAlignment = Alignment.Center;
                        break;
                    case Alignment.Center:
                        break;
                    case Alignment.LeftTop:
                    case Alignment.RightTop:
                        this.BaseAlignment = Alignment.Top;
                        break;
                    case Alignment.Top:
                        break;
                    default:
                        break;
                }
                CommandOperation.RepeatTemp();
            }
        }

        /// <summary>
        /// Same pattern for the left column. For example, Center becomes Left and RightTop becomes
        /// LeftTop, while values already in the left column stay unchanged.
        /// </summary>
        private void buttonAlignHLeft_Click(object sender, EventArgs e)
        {
            if (bStarted)
            {
                switch (this.BaseAlignment)
                {
                    case Alignment.Bottom:
                    case Alignment.RightBottom:
                        this.BaseAlignment = Alignment.LeftBottom;
                        break;
                    case Alignment.LeftBottom:
                        break;
                    case Alignment.Center:
                    case Alignment.Right:
                        this.BaseAlignment = Alignment.Left;
                        break;
                    case Alignment.Left:
                        break;
                    case Alignment.Top:
                    case Alignment.RightTop:
                        this.BaseAlignment = Alignment.LeftTop;
                        break;
                    case Alignment.LeftTop:
                        break;
                    default:
                        break;
                }
                CommandOperation.RepeatTemp();
            }
        }

        /// <summary>
        /// Same pattern for the right column. For example, LeftBottom becomes RightBottom, Center
        /// becomes Right and Top becomes RightTop.
        /// </summary>
        private void buttonAlignHRight_Click(object sender, EventArgs e)
        {
            if (bStarted)
            {
                switch (this.BaseAlignment)
                {
                    case Alignment.LeftBottom:
                    case Alignment.Bottom:
                        this.BaseAlignment = Alignment.RightBottom;
                        break;
                    case Alignment.RightBottom:
                        break;
                    case Alignment.Left:
                    case Alignment.Center:
                        this.BaseAlignment = Alignment.Right;
                        break;
                    case Alignment.Right:
                        break;
                    case Alignment.LeftTop:
                    case Alignment.Top:
                        this.BaseAlignment = Alignment.RightTop;
                        break;
                    case Alignment.RightTop:
                        break;
                    default:
                        break;
                }
                CommandOperation.RepeatTemp();
            }
        }

        /// <summary>
        /// Keeps the column and moves to the middle row. LeftTop becomes Left, Bottom becomes
        /// Center and RightBottom becomes Right.
        /// </summary>
        private void buttonAlignVCenter_Click(object sender, EventArgs e)
        {
            if (bStarted)
            {
                switch (this.BaseAlignment)
                {
                    case Alignment.LeftBottom:
                    case Alignment.LeftTop:
                        this.BaseAlignment = Alignment.Left;
                        break;
                    case Alignment.Bottom:
                    case Alignment.Top:
                        this.BaseAlignment = Alignment.Center;
                        break;
                    case Alignment.RightBottom:
                    case Alignment.RightTop:
                        this.BaseAlignment = Alignment.Right;
                        break;
                    case Alignment.Left:
                        break;
                    case Alignment.Center:
                        break;
                    case Alignment.Right:
                        break;
                    default:
                        break;
                }
                CommandOperation.RepeatTemp();
            }
        }

        /// <summary>
        /// Keeps the column and moves to the top row. Values already on the top row match no case,
        /// stay as they are, and RepeatTemp still runs.
        /// </summary>
        private void buttonAlignVTop_Click(object sender, EventArgs e)
        {
            if (bStarted)
            {
                switch (this.BaseAlignment)
                {
                    case Alignment.LeftBottom:
                    case Alignment.Left:
                        this.BaseAlignment = Alignment.LeftTop;
                        break;
                    case Alignment.Bottom:
                    case Alignment.Center:
                        this.BaseAlignment = Alignment.Top;
                        break;
                    case Alignment.RightBottom:
                    case Alignment.Right:
                        this.BaseAlignment = Alignment.RightTop;
                        break;
                }
                CommandOperation.RepeatTemp();
            }
        }

        /// <summary>
        /// Keeps the column and moves to the bottom row. For example, Top becomes Bottom, while
        /// values already on the bottom row match no case and are unchanged.
        /// </summary>
        private void buttonAlignVBottom_Click(object sender, EventArgs e)
        {
            if (bStarted)
            {
                switch (this.BaseAlignment)
                {
                    case Alignment.Left:
                    case Alignment.LeftTop:
                        this.BaseAlignment = Alignment.LeftBottom;
                        break;
                    case Alignment.Center:
                    case Alignment.Top:
                        this.BaseAlignment = Alignment.Bottom;
                        break;
                    case Alignment.Right:
                    case Alignment.RightTop:
                        this.BaseAlignment = Alignment.RightBottom;
                        break;
                }
                CommandOperation.RepeatTemp();
            }
        }

        /// <summary>
        /// Shared by all nine depth grid buttons. The alignment is taken from the clicked button's
        /// Name rather than from a per-button handler.
        /// </summary>
        private void buttonAlignDepth_Click(object sender, EventArgs e)
        {
            if (bStarted)
            {
                // Drops the 16-character prefix buttonAlignDepth, so buttonAlignDepthRightBottom
                // yields RightBottom, which is then parsed as an Alignment value. Renaming a
                // button changes the string passed to the parse.
                string s = (sender as Control).Name.Substring(16);
                this.BaseAlignment = StringConvert.ToEnum<Alignment>(s);
                CommandOperation.RepeatTemp();
            }
        }

        private void textBoxHeight_TextChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                // Reads the parsed value of the height box on every text change and stores it as
                // FloorHeight.
                this.panelStyle.FloorHeight = textBoxHeight.ValueDouble;
                CommandOperation.RepeatTemp();
            }
            return;
        }
        private void textBoxHeight2_TextChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                // Same as the first height box, but stores the value as FloorHeight2.
                this.panelStyle.FloorHeight2 = textBoxHeight2.ValueDouble;
                CommandOperation.RepeatTemp();
            }
            return;
        }

        private void flatComboBoxFL_SelectedChanged(object sender, EventArgs e)
        {
            if (this.bStarted)
            {
                // Stores the list index, not the floor number. SetFloorComboBox maps between the
                // two by mirroring against the floor count.
                this.panelStyle.SelectedFloor = this.flatComboBoxFL.Selected;
                CommandOperation.RepeatTemp();
            }
            return;
        }
    }
}
