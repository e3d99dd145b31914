namespace ValleLia.Commands.Architecture
{
    partial class PillarHTypeCreateContextPanel
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(global::ValleLia.Commands.Architecture.PillarHTypeCreateContextPanel));
            this.radioTypeComboBox = new global::ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxWidth = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxHeight = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxDepth = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxIntervalFromBottom = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.flatComboBoxFL = new global::ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxFlangeThickness = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWebThickness = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonAlignVRightBottom = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVCenter = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVBottom = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVLeftTop = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVLeftBottom = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVTop = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVRight = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVRightTop = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVLeft = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonRotate90 = new global::ValleLia.Forms.Controls.FlatButton();
            this.buttonRotate0 = new global::ValleLia.Forms.Controls.FlatButton();
            this.label3 = new System.Windows.Forms.Label();
            this.checkBoxHaveBrokenLine = new System.Windows.Forms.CheckBox();
            this.panelResistCover = new System.Windows.Forms.Panel();
            this.comboBoxResistCoverShape = new global::ValleLia.Forms.Controls.ComboBox();
            this.comboBoxResistCoverThickness = new global::ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.checkBoxResistCover = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.panelResistCover.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioTypeComboBox
            // 
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.DropDownStyle = global::ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.Modetless;
            this.radioTypeComboBox.FlatStyle = false;
            this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "RectangleTwoPoints",
        "CubeCenter",
        "RectangleFourPoints"};
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 0;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.radioTypeComboBox_SelectedChanged);
            // 
            // textBoxWidth
            // 
            resources.ApplyResources(this.textBoxWidth, "textBoxWidth");
            this.textBoxWidth.Name = "textBoxWidth";
            this.textBoxWidth.ValueType = global::ValleLia.Forms.Controls.ValueType.Number;
            this.textBoxWidth.TextChanged += new System.EventHandler(this.textBoxWidth_TextChanged);
            // 
            // textBoxHeight
            // 
            resources.ApplyResources(this.textBoxHeight, "textBoxHeight");
            this.textBoxHeight.Name = "textBoxHeight";
            this.textBoxHeight.ValueType = global::ValleLia.Forms.Controls.ValueType.Number;
            this.textBoxHeight.TextChanged += new System.EventHandler(this.textBoxHeight_TextChanged);
            // 
            // textBoxDepth
            // 
            resources.ApplyResources(this.textBoxDepth, "textBoxDepth");
            this.textBoxDepth.Name = "textBoxDepth";
            this.textBoxDepth.ValueType = global::ValleLia.Forms.Controls.ValueType.Number;
            this.textBoxDepth.TextChanged += new System.EventHandler(this.textBoxDepth_TextChanged);
            // 
            // textBoxIntervalFromBottom
            // 
            resources.ApplyResources(this.textBoxIntervalFromBottom, "textBoxIntervalFromBottom");
            this.textBoxIntervalFromBottom.Name = "textBoxIntervalFromBottom";
            this.textBoxIntervalFromBottom.ValueType = global::ValleLia.Forms.Controls.ValueType.Number;
            this.textBoxIntervalFromBottom.TextChanged += new System.EventHandler(this.textBoxIntervalFromBottom_TextChanged);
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
            // textBoxFlangeThickness
            // 
            resources.ApplyResources(this.textBoxFlangeThickness, "textBoxFlangeThickness");
            this.textBoxFlangeThickness.Name = "textBoxFlangeThickness";
            this.textBoxFlangeThickness.ValueType = global::ValleLia.Forms.Controls.ValueType.Number;
            this.textBoxFlangeThickness.TextChanged += new System.EventHandler(this.textBoxFlangeThickness_TextChanged);
            // 
            // textBoxWebThickness
            // 
            resources.ApplyResources(this.textBoxWebThickness, "textBoxWebThickness");
            this.textBoxWebThickness.Name = "textBoxWebThickness";
            this.textBoxWebThickness.ValueType = global::ValleLia.Forms.Controls.ValueType.Number;
            this.textBoxWebThickness.TextChanged += new System.EventHandler(this.textBoxWebThickness_TextChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.buttonAlignVRightBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVCenter);
            this.groupBox1.Controls.Add(this.buttonAlignVBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVLeftTop);
            this.groupBox1.Controls.Add(this.buttonAlignVLeftBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVTop);
            this.groupBox1.Controls.Add(this.buttonAlignVRight);
            this.groupBox1.Controls.Add(this.buttonAlignVRightTop);
            this.groupBox1.Controls.Add(this.buttonAlignVLeft);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // buttonAlignVRightBottom
            // 
            resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
            this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
            this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
            this.buttonAlignVRightBottom.ShowImage = true;
            this.buttonAlignVRightBottom.ShowText = false;
            this.buttonAlignVRightBottom.Click += new System.EventHandler(this.buttonAlignVRightBottom_Click);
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
            // buttonAlignVBottom
            // 
            resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
            this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
            this.buttonAlignVBottom.Name = "buttonAlignVBottom";
            this.buttonAlignVBottom.ShowImage = true;
            this.buttonAlignVBottom.ShowText = false;
            this.buttonAlignVBottom.Click += new System.EventHandler(this.buttonAlignVBottom_Click);
            // 
            // buttonAlignVLeftTop
            // 
            resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
            this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
            this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
            this.buttonAlignVLeftTop.ShowImage = true;
            this.buttonAlignVLeftTop.ShowText = false;
            this.buttonAlignVLeftTop.Click += new System.EventHandler(this.buttonAlignVLeftTop_Click);
            // 
            // buttonAlignVLeftBottom
            // 
            resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
            this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
            this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
            this.buttonAlignVLeftBottom.ShowImage = true;
            this.buttonAlignVLeftBottom.ShowText = false;
            this.buttonAlignVLeftBottom.Click += new System.EventHandler(this.buttonAlignVLeftBottom_Click);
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
            // buttonAlignVRight
            // 
            resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
            this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
            this.buttonAlignVRight.Name = "buttonAlignVRight";
            this.buttonAlignVRight.ShowImage = true;
            this.buttonAlignVRight.ShowText = false;
            this.buttonAlignVRight.Click += new System.EventHandler(this.buttonAlignVRight_Click);
            // 
            // buttonAlignVRightTop
            // 
            resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
            this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
            this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
            this.buttonAlignVRightTop.ShowImage = true;
            this.buttonAlignVRightTop.ShowText = false;
            this.buttonAlignVRightTop.Click += new System.EventHandler(this.buttonAlignVRightTop_Click);
            // 
            // buttonAlignVLeft
            // 
            resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
            this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
            this.buttonAlignVLeft.Name = "buttonAlignVLeft";
            this.buttonAlignVLeft.ShowImage = true;
            this.buttonAlignVLeft.ShowText = false;
            this.buttonAlignVLeft.Click += new System.EventHandler(this.buttonAlignVLeft_Click);
            // 
            // buttonRotate90
            // 
            resources.ApplyResources(this.buttonRotate90, "buttonRotate90");
            this.buttonRotate90.ButtonImageKey = "SteelAngleHType90";
            this.buttonRotate90.Name = "buttonRotate90";
            this.buttonRotate90.ShowImage = true;
            this.buttonRotate90.ShowText = false;
            this.buttonRotate90.Click += new System.EventHandler(this.buttonRotate90_Click);
            // 
            // buttonRotate0
            // 
            resources.ApplyResources(this.buttonRotate0, "buttonRotate0");
            this.buttonRotate0.ButtonImageKey = "SteelAngleHType0";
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
            // checkBoxHaveBrokenLine
            // 
            resources.ApplyResources(this.checkBoxHaveBrokenLine, "checkBoxHaveBrokenLine");
            this.checkBoxHaveBrokenLine.Name = "checkBoxHaveBrokenLine";
            this.checkBoxHaveBrokenLine.UseVisualStyleBackColor = true;
            this.checkBoxHaveBrokenLine.CheckedChanged += new System.EventHandler(this.checkBoxHaveBrokenLine_CheckedChanged);
            // 
            // panelResistCover
            // 
            resources.ApplyResources(this.panelResistCover, "panelResistCover");
            this.panelResistCover.Controls.Add(this.comboBoxResistCoverShape);
            this.panelResistCover.Controls.Add(this.comboBoxResistCoverThickness);
            this.panelResistCover.Name = "panelResistCover";
            // 
            // comboBoxResistCoverShape
            // 
            resources.ApplyResources(this.comboBoxResistCoverShape, "comboBoxResistCoverShape");
            this.comboBoxResistCoverShape.BackColor = System.Drawing.SystemColors.Window;
            this.comboBoxResistCoverShape.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxResistCoverShape.FormattingEnabled = true;
            this.comboBoxResistCoverShape.Name = "comboBoxResistCoverShape";
            this.comboBoxResistCoverShape.SelectedIndexChanged += new System.EventHandler(this.ComboBoxResistCoverShape_SelectedIndexChanged);
            // 
            // comboBoxResistCoverThickness
            // 
            resources.ApplyResources(this.comboBoxResistCoverThickness, "comboBoxResistCoverThickness");
            this.comboBoxResistCoverThickness.DropDownHeight = 300;
            this.comboBoxResistCoverThickness.Name = "comboBoxResistCoverThickness";
            this.comboBoxResistCoverThickness.ValueType = global::ValleLia.Forms.Controls.ValueType.Integer;
            this.comboBoxResistCoverThickness.TextChanged += new System.EventHandler(this.ComboBoxResistCoverThickness_TextChanged);
            // 
            // checkBoxResistCover
            // 
            resources.ApplyResources(this.checkBoxResistCover, "checkBoxResistCover");
            this.checkBoxResistCover.Name = "checkBoxResistCover";
            this.checkBoxResistCover.UseVisualStyleBackColor = true;
            this.checkBoxResistCover.CheckedChanged += new System.EventHandler(this.ResistCoverCheckedChanged);
            // 
            // PillarHTypeCreateContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panelResistCover);
            this.Controls.Add(this.checkBoxResistCover);
            this.Controls.Add(this.checkBoxHaveBrokenLine);
            this.Controls.Add(this.buttonRotate90);
            this.Controls.Add(this.buttonRotate0);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.textBoxFlangeThickness);
            this.Controls.Add(this.textBoxWebThickness);
            this.Controls.Add(this.textBoxIntervalFromBottom);
            this.Controls.Add(this.flatComboBoxFL);
            this.Controls.Add(this.textBoxDepth);
            this.Controls.Add(this.textBoxWidth);
            this.Controls.Add(this.textBoxHeight);
            this.Controls.Add(this.radioTypeComboBox);
            this.Name = "PillarHTypeCreateContextPanel";
            this.groupBox1.ResumeLayout(false);
            this.panelResistCover.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private global::ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox;
        private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWidth;
        private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxHeight;
        private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxDepth;
        private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxIntervalFromBottom;
        private global::ValleLia.Forms.Controls.FlatComboBox flatComboBoxFL;
        private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxFlangeThickness;
        private global::ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWebThickness;
        private System.Windows.Forms.GroupBox groupBox1;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVRightBottom;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVCenter;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVBottom;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVLeftTop;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVLeftBottom;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVTop;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVRight;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVRightTop;
        private global::ValleLia.Forms.Controls.FlatButton buttonAlignVLeft;
        private global::ValleLia.Forms.Controls.FlatButton buttonRotate90;
        private global::ValleLia.Forms.Controls.FlatButton buttonRotate0;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox checkBoxHaveBrokenLine;
        private System.Windows.Forms.Panel panelResistCover;
        private global::ValleLia.Forms.Controls.ComboBox comboBoxResistCoverShape;
        private global::ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxResistCoverThickness;
        private System.Windows.Forms.CheckBox checkBoxResistCover;
    }
}
