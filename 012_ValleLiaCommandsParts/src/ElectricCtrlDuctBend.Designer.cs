namespace ValleLia.Commands.Parts
{
    partial class ElectricCtrlDuctBend
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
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
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectricCtrlDuctBend));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonHaiti = new System.Windows.Forms.RadioButton();
            this.radioButtonHaitiDown = new System.Windows.Forms.RadioButton();
            this.radioButtonHaitiUp = new System.Windows.Forms.RadioButton();
            this.comboBoxH = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxW = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.comboBoxSt = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.radioButtonHaiti);
            this.groupBox1.Controls.Add(this.radioButtonHaitiDown);
            this.groupBox1.Controls.Add(this.radioButtonHaitiUp);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // radioButtonHaiti
            // 
            resources.ApplyResources(this.radioButtonHaiti, "radioButtonHaiti");
            this.radioButtonHaiti.Name = "radioButtonHaiti";
            this.radioButtonHaiti.UseVisualStyleBackColor = true;
            this.radioButtonHaiti.CheckedChanged += new System.EventHandler(this.radioButtonHaiti_CheckedChanged);
            // 
            // radioButtonHaitiDown
            // 
            resources.ApplyResources(this.radioButtonHaitiDown, "radioButtonHaitiDown");
            this.radioButtonHaitiDown.Name = "radioButtonHaitiDown";
            this.radioButtonHaitiDown.UseVisualStyleBackColor = true;
            this.radioButtonHaitiDown.CheckedChanged += new System.EventHandler(this.radioButtonHaiti_CheckedChanged);
            // 
            // radioButtonHaitiUp
            // 
            resources.ApplyResources(this.radioButtonHaitiUp, "radioButtonHaitiUp");
            this.radioButtonHaitiUp.Name = "radioButtonHaitiUp";
            this.radioButtonHaitiUp.UseVisualStyleBackColor = true;
            this.radioButtonHaitiUp.CheckedChanged += new System.EventHandler(this.radioButtonHaiti_CheckedChanged);
            // 
            // comboBoxH
            // 
            resources.ApplyResources(this.comboBoxH, "comboBoxH");
            ((ValleLia.Forms.Controls.ValueBox) this.comboBoxH).Name = "comboBoxH";
            ((ValleLia.Forms.Controls.ValueBox) this.comboBoxH).ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // comboBoxW
            // 
            resources.ApplyResources(this.comboBoxW, "comboBoxW");
            ((ValleLia.Forms.Controls.ValueBox) this.comboBoxW).Name = "comboBoxW";
            ((ValleLia.Forms.Controls.ValueBox) this.comboBoxW).ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.comboBoxW);
            this.groupBox2.Controls.Add(this.comboBoxSt);
            this.groupBox2.Controls.Add(this.comboBoxH);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // comboBoxSt
            // 
            resources.ApplyResources(this.comboBoxSt, "comboBoxSt");
            ((ValleLia.Forms.Controls.ValueBox) this.comboBoxSt).Name = "comboBoxSt";
            ((ValleLia.Forms.Controls.ValueBox) this.comboBoxSt).ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // ElectricCtrlDuctBend
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "ElectricCtrlDuctBend";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radioButtonHaiti;
        private System.Windows.Forms.RadioButton radioButtonHaitiDown;
        private System.Windows.Forms.RadioButton radioButtonHaitiUp;
        private System.Windows.Forms.GroupBox groupBox2;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxRadius;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxSt;
    }
}
