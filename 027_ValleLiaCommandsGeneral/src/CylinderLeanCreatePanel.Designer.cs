namespace ValleLia.Commands.General
{
    partial class CylinderLeanCreatePanel
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// 使用中のすべてのリソースをクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージリソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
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

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CylinderLeanCreatePanel));
            this.textBoxDepth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.upperRadiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
            this.lowerRadiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxStraightOfUpper = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxStraightOfLower = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxDepth
            // 
            resources.ApplyResources(this.textBoxDepth, "textBoxDepth");
            this.textBoxDepth.Name = "textBoxDepth";
            this.textBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxDepth.Leave += new System.EventHandler(this.textBoxDepth_Leave);
            this.textBoxDepth.Enter += new System.EventHandler(this.textBoxDepth_Enter);
            // 
            // upperRadiusTextBox
            // 
            resources.ApplyResources(this.upperRadiusTextBox, "upperRadiusTextBox");
            this.upperRadiusTextBox.Name = "upperRadiusTextBox";
            this.upperRadiusTextBox.Radius = 100D;
            this.upperRadiusTextBox.Leave += new System.EventHandler(this.upperRadiusTextBox_Leave);
            this.upperRadiusTextBox.Enter += new System.EventHandler(this.upperRadiusTextBox_Enter);
            // 
            // lowerRadiusTextBox
            // 
            resources.ApplyResources(this.lowerRadiusTextBox, "lowerRadiusTextBox");
            this.lowerRadiusTextBox.Name = "lowerRadiusTextBox";
            this.lowerRadiusTextBox.Radius = 100D;
            this.lowerRadiusTextBox.Leave += new System.EventHandler(this.lowerRadiusTextBox_Leave);
            this.lowerRadiusTextBox.Enter += new System.EventHandler(this.lowerRadiusTextBox_Enter);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.upperRadiusTextBox);
            this.groupBox1.Controls.Add(this.lowerRadiusTextBox);
            this.groupBox1.Controls.Add(this.textBoxDepth);
            this.groupBox1.Controls.Add(this.textBoxStraightOfUpper);
            this.groupBox1.Controls.Add(this.textBoxStraightOfLower);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // textBoxStraightOfUpper
            // 
            resources.ApplyResources(this.textBoxStraightOfUpper, "textBoxStraightOfUpper");
            this.textBoxStraightOfUpper.Name = "textBoxStraightOfUpper";
            this.textBoxStraightOfUpper.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxStraightOfUpper.Leave += new System.EventHandler(this.textBoxStraightOfUpper_Leave);
            this.textBoxStraightOfUpper.Enter += new System.EventHandler(this.textBoxStraightOfUpper_Enter);
            // 
            // textBoxStraightOfLower
            // 
            resources.ApplyResources(this.textBoxStraightOfLower, "textBoxStraightOfLower");
            this.textBoxStraightOfLower.Name = "textBoxStraightOfLower";
            this.textBoxStraightOfLower.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxStraightOfLower.Leave += new System.EventHandler(this.textBoxStraightOfLower_Leave);
            this.textBoxStraightOfLower.Enter += new System.EventHandler(this.textBoxStraightOfLower_Enter);
            // 
            // CylinderLeanCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Name = "CylinderLeanCreatePanel";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxDepth;
        private ValleLia.Forms.Controls.RadiusTextBox upperRadiusTextBox;
        private ValleLia.Forms.Controls.RadiusTextBox lowerRadiusTextBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxStraightOfLower;
        private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxStraightOfUpper;
    }
}
