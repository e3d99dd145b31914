using ValleLia.Forms.Controls;
using ListBox = ValleLia.Forms.Controls.ListBox;

namespace ValleLia.Commands.Parts
{
    public partial class DiffuserWithBoxEditRegisterPanel
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private ValueBox heightValueBox;
        private ValueBox widthValueBox;
        private ListBox itemListBox;
        private ValueBox codeValueBox;
        private System.ComponentModel.Container components;
        private ValueBox frameDepthValueBox;
        private ValueBox frameHeightValueBox;
        private ValueBox frameWidthValueBox;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiffuserWithBoxEditRegisterPanel));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.frameDepthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.frameHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.frameWidthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.heightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.widthValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.itemListBox = new ValleLia.Forms.Controls.ListBox();
            this.codeValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.frameDepthValueBox);
            this.groupBox1.Controls.Add(this.frameHeightValueBox);
            this.groupBox1.Controls.Add(this.frameWidthValueBox);
            this.groupBox1.Controls.Add(this.heightValueBox);
            this.groupBox1.Controls.Add(this.widthValueBox);
            this.groupBox1.Controls.Add(this.itemListBox);
            this.groupBox1.Controls.Add(this.codeValueBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // frameDepthValueBox
            // 
            resources.ApplyResources(this.frameDepthValueBox, "frameDepthValueBox");
            this.frameDepthValueBox.Name = "frameDepthValueBox";
            this.frameDepthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Default;
            this.frameDepthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.frameDepthValueBox.ValueChanged += new System.EventHandler(this.FrameDepthValueBox_ValueChanged);
            // 
            // frameHeightValueBox
            // 
            resources.ApplyResources(this.frameHeightValueBox, "frameHeightValueBox");
            this.frameHeightValueBox.Name = "frameHeightValueBox";
            this.frameHeightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Default;
            this.frameHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.frameHeightValueBox.ValueChanged += new System.EventHandler(this.FrameHeightValueBox_ValueChanged);
            // 
            // frameWidthValueBox
            // 
            resources.ApplyResources(this.frameWidthValueBox, "frameWidthValueBox");
            this.frameWidthValueBox.Name = "frameWidthValueBox";
            this.frameWidthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Default;
            this.frameWidthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.frameWidthValueBox.ValueChanged += new System.EventHandler(this.FrameWidthValueBox_ValueChanged);
            // 
            // heightValueBox
            // 
            resources.ApplyResources(this.heightValueBox, "heightValueBox");
            this.heightValueBox.Name = "heightValueBox";
            this.heightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Default;
            this.heightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.heightValueBox.ValueChanged += new System.EventHandler(this.HeightValueBox_ValueChanged);
            // 
            // widthValueBox
            // 
            resources.ApplyResources(this.widthValueBox, "widthValueBox");
            this.widthValueBox.Name = "widthValueBox";
            this.widthValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Default;
            this.widthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.widthValueBox.ValueChanged += new System.EventHandler(this.WidthValueBox_ValueChanged);
            // 
            // itemListBox
            // 
            resources.ApplyResources(this.itemListBox, "itemListBox");
            this.itemListBox.Name = "itemListBox";
            this.itemListBox.SelectedIndexChanged += new System.EventHandler(this.ItemListBox_SelectedIndexChanged);
            this.itemListBox.ItemDoubleClick += new System.EventHandler(this.ItemListBox_ItemDoubleClick);
            // 
            // codeValueBox
            // 
            resources.ApplyResources(this.codeValueBox, "codeValueBox");
            this.codeValueBox.Name = "codeValueBox";
            this.codeValueBox.ValueChanged += new System.EventHandler(this.CodeValueBox_ValueChanged);
            // 
            // DiffuserWithBoxEditRegisterPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Name = "DiffuserWithBoxEditRegisterPanel";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
