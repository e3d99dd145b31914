namespace ValleLia.Commands.Architecture
{
    partial class CeilingCreateContextPanel
    {
        /// <summary> 
        /// 必要なデザイン変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">マネージリソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CeilingCreateContextPanel));
            this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxWidth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxThickness = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxIntervalFromBottom = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonAlignVRightBottom = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVCenter = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVBottom = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVLeftTop = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVLeftBottom = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVTop = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVRight = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVRightTop = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVLeft = new ValleLia.Forms.Controls.FlatButton();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioTypeComboBox
            // 
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox.FlatStyle = false;
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "RectangleTwoPoints",
        "CubeCenter",
        "RectangleFourPoints",
        "PolyfaceFreePoints"};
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
            this.textBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWidth.TextChanged += new System.EventHandler(this.textBoxWidth_TextChanged);
            // 
            // textBoxHeight
            // 
            resources.ApplyResources(this.textBoxHeight, "textBoxHeight");
            this.textBoxHeight.Name = "textBoxHeight";
            this.textBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxHeight.TextChanged += new System.EventHandler(this.textBoxHeight_TextChanged);
            // 
            // textBoxThickness
            // 
            resources.ApplyResources(this.textBoxThickness, "textBoxThickness");
            this.textBoxThickness.Name = "textBoxThickness";
            this.textBoxThickness.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxThickness.TextChanged += new System.EventHandler(this.textBoxThickness_TextChanged);
            // 
            // textBoxIntervalFromBottom
            // 
            resources.ApplyResources(this.textBoxIntervalFromBottom, "textBoxIntervalFromBottom");
            this.textBoxIntervalFromBottom.Name = "textBoxIntervalFromBottom";
            this.textBoxIntervalFromBottom.ValueType = ValleLia.Forms.Controls.ValueType.Length;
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
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.buttonAlignVRightBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVCenter);
            this.groupBox1.Controls.Add(this.buttonAlignVBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVLeftTop);
            this.groupBox1.Controls.Add(this.buttonAlignVLeftBottom);
            this.groupBox1.Controls.Add(this.buttonAlignVTop);
            this.groupBox1.Controls.Add(this.buttonAlignVRight);
            this.groupBox1.Controls.Add(this.buttonAlignVRightTop);
            this.groupBox1.Controls.Add(this.buttonAlignVLeft);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // buttonAlignVRightBottom
            // 
            this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
            resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
            this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
            this.buttonAlignVRightBottom.ShowImage = true;
            this.buttonAlignVRightBottom.ShowText = false;
            this.buttonAlignVRightBottom.Click += new System.EventHandler(this.buttonAlignVRightBottom_Click);
            // 
            // buttonAlignVCenter
            // 
            this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
            resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
            this.buttonAlignVCenter.Name = "buttonAlignVCenter";
            this.buttonAlignVCenter.ShowImage = true;
            this.buttonAlignVCenter.ShowText = false;
            this.buttonAlignVCenter.Click += new System.EventHandler(this.buttonAlignVCenter_Click);
            // 
            // buttonAlignVBottom
            // 
            this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
            resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
            this.buttonAlignVBottom.Name = "buttonAlignVBottom";
            this.buttonAlignVBottom.ShowImage = true;
            this.buttonAlignVBottom.ShowText = false;
            this.buttonAlignVBottom.Click += new System.EventHandler(this.buttonAlignVBottom_Click);
            // 
            // buttonAlignVLeftTop
            // 
            this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
            resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
            this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
            this.buttonAlignVLeftTop.ShowImage = true;
            this.buttonAlignVLeftTop.ShowText = false;
            this.buttonAlignVLeftTop.Click += new System.EventHandler(this.buttonAlignVLeftTop_Click);
            // 
            // buttonAlignVLeftBottom
            // 
            this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
            resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
            this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
            this.buttonAlignVLeftBottom.ShowImage = true;
            this.buttonAlignVLeftBottom.ShowText = false;
            this.buttonAlignVLeftBottom.Click += new System.EventHandler(this.buttonAlignVLeftBottom_Click);
            // 
            // buttonAlignVTop
            // 
            this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
            resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
            this.buttonAlignVTop.Name = "buttonAlignVTop";
            this.buttonAlignVTop.ShowImage = true;
            this.buttonAlignVTop.ShowText = false;
            this.buttonAlignVTop.Click += new System.EventHandler(this.buttonAlignVTop_Click);
            // 
            // buttonAlignVRight
            // 
            this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
            resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
            this.buttonAlignVRight.Name = "buttonAlignVRight";
            this.buttonAlignVRight.ShowImage = true;
            this.buttonAlignVRight.ShowText = false;
            this.buttonAlignVRight.Click += new System.EventHandler(this.buttonAlignVRight_Click);
            // 
            // buttonAlignVRightTop
            // 
            this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
            resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
            this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
            this.buttonAlignVRightTop.ShowImage = true;
            this.buttonAlignVRightTop.ShowText = false;
            this.buttonAlignVRightTop.Click += new System.EventHandler(this.buttonAlignVRightTop_Click);
            // 
            // buttonAlignVLeft
            // 
            this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
            resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
            this.buttonAlignVLeft.Name = "buttonAlignVLeft";
            this.buttonAlignVLeft.ShowImage = true;
            this.buttonAlignVLeft.ShowText = false;
            this.buttonAlignVLeft.Click += new System.EventHandler(this.buttonAlignVLeft_Click);
            // 
            // CeilingCreateContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.textBoxIntervalFromBottom);
            this.Controls.Add(this.flatComboBoxFL);
            this.Controls.Add(this.textBoxThickness);
            this.Controls.Add(this.textBoxWidth);
            this.Controls.Add(this.textBoxHeight);
            this.Controls.Add(this.radioTypeComboBox);
            this.Name = "CeilingCreateContextPanel";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWidth;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxHeight;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxThickness;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxIntervalFromBottom;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxFL;
        private System.Windows.Forms.GroupBox groupBox1;
        private ValleLia.Forms.Controls.FlatButton buttonAlignVRightBottom;
        private ValleLia.Forms.Controls.FlatButton buttonAlignVCenter;
        private ValleLia.Forms.Controls.FlatButton buttonAlignVBottom;
        private ValleLia.Forms.Controls.FlatButton buttonAlignVLeftTop;
        private ValleLia.Forms.Controls.FlatButton buttonAlignVLeftBottom;
        private ValleLia.Forms.Controls.FlatButton buttonAlignVTop;
        private ValleLia.Forms.Controls.FlatButton buttonAlignVRight;
        private ValleLia.Forms.Controls.FlatButton buttonAlignVRightTop;
        private ValleLia.Forms.Controls.FlatButton buttonAlignVLeft;
    }

}
