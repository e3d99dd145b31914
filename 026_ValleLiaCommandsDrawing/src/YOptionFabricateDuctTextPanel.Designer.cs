namespace ValleLia.Commands.Drawing
{
    
    public partial class YOptionFabricateDuctTextPanel
    {
        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YOptionFabricateDuctTextPanel));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button_Rectangular = new System.Windows.Forms.Button();
            this.textLinkBox_Rectangular = new ValleLia.Forms.Controls.TextLinkBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.button_SpiralDuctStraight = new System.Windows.Forms.Button();
            this.textLinkBox_SpiralDuctStraight = new ValleLia.Forms.Controls.TextLinkBox();
            this.button_SpiralDuctJoint = new System.Windows.Forms.Button();
            this.textLinkBox_SpiralDuctJoint = new ValleLia.Forms.Controls.TextLinkBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.button_Rectangular);
            this.groupBox1.Controls.Add(this.textLinkBox_Rectangular);
            this.groupBox1.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // button_Rectangular
            // 
            resources.ApplyResources(this.button_Rectangular, "button_Rectangular");
            this.button_Rectangular.Name = "button_Rectangular";
            this.button_Rectangular.UseVisualStyleBackColor = true;
            this.button_Rectangular.Click += new System.EventHandler(this.textLinkBox_Click);
            // 
            // textLinkBox_Rectangular
            // 
            this.textLinkBox_Rectangular.AddBrace = false;
            resources.ApplyResources(this.textLinkBox_Rectangular, "textLinkBox_Rectangular");
            this.textLinkBox_Rectangular.DetectUrls = false;
            this.textLinkBox_Rectangular.Name = "textLinkBox_Rectangular";
            this.textLinkBox_Rectangular.NonAltEnter = false;
            this.textLinkBox_Rectangular.NotLink = false;
            this.textLinkBox_Rectangular.ReadOnly = true;
            this.textLinkBox_Rectangular.StringFormat = "";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.button_SpiralDuctStraight);
            this.groupBox2.Controls.Add(this.textLinkBox_SpiralDuctStraight);
            this.groupBox2.Controls.Add(this.button_SpiralDuctJoint);
            this.groupBox2.Controls.Add(this.textLinkBox_SpiralDuctJoint);
            this.groupBox2.Controls.Add(this.label2);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // button_SpiralDuctStraight
            // 
            resources.ApplyResources(this.button_SpiralDuctStraight, "button_SpiralDuctStraight");
            this.button_SpiralDuctStraight.Name = "button_SpiralDuctStraight";
            this.button_SpiralDuctStraight.UseVisualStyleBackColor = true;
            this.button_SpiralDuctStraight.Click += new System.EventHandler(this.textLinkBox_Click);
            // 
            // textLinkBox_SpiralDuctStraight
            // 
            this.textLinkBox_SpiralDuctStraight.AddBrace = false;
            resources.ApplyResources(this.textLinkBox_SpiralDuctStraight, "textLinkBox_SpiralDuctStraight");
            this.textLinkBox_SpiralDuctStraight.DetectUrls = false;
            this.textLinkBox_SpiralDuctStraight.Name = "textLinkBox_SpiralDuctStraight";
            this.textLinkBox_SpiralDuctStraight.NonAltEnter = false;
            this.textLinkBox_SpiralDuctStraight.NotLink = false;
            this.textLinkBox_SpiralDuctStraight.ReadOnly = true;
            this.textLinkBox_SpiralDuctStraight.StringFormat = "";
            // 
            // button_SpiralDuctJoint
            // 
            resources.ApplyResources(this.button_SpiralDuctJoint, "button_SpiralDuctJoint");
            this.button_SpiralDuctJoint.Name = "button_SpiralDuctJoint";
            this.button_SpiralDuctJoint.UseVisualStyleBackColor = true;
            this.button_SpiralDuctJoint.Click += new System.EventHandler(this.textLinkBox_Click);
            // 
            // textLinkBox_SpiralDuctJoint
            // 
            this.textLinkBox_SpiralDuctJoint.AddBrace = false;
            resources.ApplyResources(this.textLinkBox_SpiralDuctJoint, "textLinkBox_SpiralDuctJoint");
            this.textLinkBox_SpiralDuctJoint.DetectUrls = false;
            this.textLinkBox_SpiralDuctJoint.Name = "textLinkBox_SpiralDuctJoint";
            this.textLinkBox_SpiralDuctJoint.NonAltEnter = false;
            this.textLinkBox_SpiralDuctJoint.NotLink = false;
            this.textLinkBox_SpiralDuctJoint.ReadOnly = true;
            this.textLinkBox_SpiralDuctJoint.StringFormat = "";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // YOptionFabricateDuctTextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "YOptionFabricateDuctTextPanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button button_Rectangular;
        private Forms.Controls.TextLinkBox textLinkBox_Rectangular;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button_SpiralDuctStraight;
        private Forms.Controls.TextLinkBox textLinkBox_SpiralDuctStraight;
        private System.Windows.Forms.Button button_SpiralDuctJoint;
        private Forms.Controls.TextLinkBox textLinkBox_SpiralDuctJoint;
        private System.Windows.Forms.Label label2;
    }
}
