namespace ValleLia.Commands.Drawing {
    partial class ViewportClipSetHeightDetailDropDown {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportClipSetHeightDetailDropDown));
            this.heightTextBox = new ValleLia.Forms.Controls.ValueBox();
            this.widthTextBox = new ValleLia.Forms.Controls.ValueBox();
            this.depthTextBox = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.xTextBox = new ValleLia.Forms.Controls.ValueBox();
            this.yTextBox = new ValleLia.Forms.Controls.ValueBox();
            this.zTextBox = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // heightTextBox
            // 
            resources.ApplyResources(this.heightTextBox, "heightTextBox");
            this.heightTextBox.Name = "heightTextBox";
            this.heightTextBox.ValueType = ValleLia.Forms.Controls.ValueType.SystemUnit;
            this.heightTextBox.ValueChanged += new System.EventHandler(this.TextBox_ValueChanged);
            this.heightTextBox.ValueEditEnd += new System.EventHandler(this.TextBox_ValueEditEnd);
            // 
            // widthTextBox
            // 
            resources.ApplyResources(this.widthTextBox, "widthTextBox");
            this.widthTextBox.Name = "widthTextBox";
            this.widthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.SystemUnit;
            this.widthTextBox.ValueChanged += new System.EventHandler(this.TextBox_ValueChanged);
            this.widthTextBox.ValueEditEnd += new System.EventHandler(this.TextBox_ValueEditEnd);
            // 
            // depthTextBox
            // 
            resources.ApplyResources(this.depthTextBox, "depthTextBox");
            this.depthTextBox.Name = "depthTextBox";
            this.depthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.SystemUnit;
            this.depthTextBox.ValueChanged += new System.EventHandler(this.TextBox_ValueChanged);
            this.depthTextBox.ValueEditEnd += new System.EventHandler(this.TextBox_ValueEditEnd);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.zTextBox);
            this.groupBox1.Controls.Add(this.yTextBox);
            this.groupBox1.Controls.Add(this.xTextBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // xTextBox
            // 
            resources.ApplyResources(this.xTextBox, "xTextBox");
            this.xTextBox.Name = "xTextBox";
            this.xTextBox.ValueType = ValleLia.Forms.Controls.ValueType.SystemUnit;
            this.xTextBox.ValueChanged += new System.EventHandler(this.TextBox_ValueChanged);
            this.xTextBox.ValueEditEnd += new System.EventHandler(this.TextBox_ValueEditEnd);
            // 
            // yTextBox
            // 
            resources.ApplyResources(this.yTextBox, "yTextBox");
            this.yTextBox.Name = "yTextBox";
            this.yTextBox.ValueType = ValleLia.Forms.Controls.ValueType.SystemUnit;
            this.yTextBox.ValueChanged += new System.EventHandler(this.TextBox_ValueChanged);
            this.yTextBox.ValueEditEnd += new System.EventHandler(this.TextBox_ValueEditEnd);
            // 
            // zTextBox
            // 
            resources.ApplyResources(this.zTextBox, "zTextBox");
            this.zTextBox.Name = "zTextBox";
            this.zTextBox.ValueType = ValleLia.Forms.Controls.ValueType.SystemUnit;
            this.zTextBox.ValueChanged += new System.EventHandler(this.TextBox_ValueChanged);
            this.zTextBox.ValueEditEnd += new System.EventHandler(this.TextBox_ValueEditEnd);
            // 
            // ViewportClipSetHeightDetailDropDown
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.depthTextBox);
            this.Controls.Add(this.widthTextBox);
            this.Controls.Add(this.heightTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ViewportClipSetHeightDetailDropDown";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private ValleLia.Forms.Controls.ValueBox heightTextBox;
        private ValleLia.Forms.Controls.ValueBox widthTextBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private ValleLia.Forms.Controls.ValueBox depthTextBox;
        private ValleLia.Forms.Controls.ValueBox yTextBox;
        private ValleLia.Forms.Controls.ValueBox zTextBox;
        private ValleLia.Forms.Controls.ValueBox xTextBox;
    }
}
