namespace ValleLia.Commands.Parts
{
    partial class DuctCtrlCardboardRectBranch
    {
        private System.Windows.Forms.GroupBox groupBox;
        private System.Windows.Forms.Panel panel1;
        private ValleLia.Forms.Controls.FlatButton flatButtonL;
        private ValleLia.Forms.Controls.FlatButton flatButtonR;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBoxSize;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxX;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW1;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW2;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxY;

        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCardboardRectBranch));
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.flatButtonL = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonR = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBoxSize = new System.Windows.Forms.GroupBox();
            this.comboBoxH = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxX = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxW1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxW2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxY = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBoxSize.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox
            // 
            this.groupBox.Controls.Add(this.panel1);
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.flatButtonL);
            this.panel1.Controls.Add(this.flatButtonR);
            this.panel1.Controls.Add(this.label1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // flatButtonL
            // 
            this.flatButtonL.ButtonImageKey = "Cmd.Parts.DuctCtrlCardboardRectBranch.L";
            resources.ApplyResources(this.flatButtonL, "flatButtonL");
            this.flatButtonL.LargeImage = true;
            this.flatButtonL.Name = "flatButtonL";
            this.flatButtonL.ShowDisableChecked = true;
            this.flatButtonL.ShowImage = true;
            this.flatButtonL.Click += new System.EventHandler(this.FlatButtonL_Click);
            // 
            // flatButtonR
            // 
            this.flatButtonR.ButtonImageKey = "Cmd.Parts.DuctCtrlCardboardRectBranch.R";
            this.flatButtonR.Checked = true;
            resources.ApplyResources(this.flatButtonR, "flatButtonR");
            this.flatButtonR.LargeImage = true;
            this.flatButtonR.Name = "flatButtonR";
            this.flatButtonR.ShowDisableChecked = true;
            this.flatButtonR.ShowImage = true;
            this.flatButtonR.Click += new System.EventHandler(this.FlatButtonR_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBoxSize
            // 
            this.groupBoxSize.Controls.Add(this.comboBoxH);
            this.groupBoxSize.Controls.Add(this.comboBoxX);
            this.groupBoxSize.Controls.Add(this.comboBoxW1);
            this.groupBoxSize.Controls.Add(this.comboBoxW2);
            this.groupBoxSize.Controls.Add(this.comboBoxY);
            resources.ApplyResources(this.groupBoxSize, "groupBoxSize");
            this.groupBoxSize.Name = "groupBoxSize";
            this.groupBoxSize.TabStop = false;
            // 
            // comboBoxH
            // 
            resources.ApplyResources(this.comboBoxH, "comboBoxH");
            this.comboBoxH.Name = "comboBoxH";
            this.comboBoxH.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxX
            // 
            resources.ApplyResources(this.comboBoxX, "comboBoxX");
            this.comboBoxX.Name = "comboBoxX";
            this.comboBoxX.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxW1
            // 
            resources.ApplyResources(this.comboBoxW1, "comboBoxW1");
            this.comboBoxW1.Name = "comboBoxW1";
            this.comboBoxW1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxW2
            // 
            resources.ApplyResources(this.comboBoxW2, "comboBoxW2");
            this.comboBoxW2.Name = "comboBoxW2";
            this.comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxY
            // 
            resources.ApplyResources(this.comboBoxY, "comboBoxY");
            this.comboBoxY.Name = "comboBoxY";
            this.comboBoxY.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // DuctCtrlCardboardRectBranch
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBoxSize);
            this.Controls.Add(this.groupBox);
            this.Name = "DuctCtrlCardboardRectBranch";
            this.groupBox.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBoxSize.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
