namespace ValleLia.Commands.General
{
partial class MultilineCreatePanel
{
    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxRange;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.RadioButton radioButtonEdge;
    private System.Windows.Forms.RadioButton radioButtonCircle1;
    private System.Windows.Forms.RadioButton radioButtonCircle2;
    private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineRadius1;
    private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineRadius2;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxNum;
    private ValleLia.Forms.Controls.FlatButton buttonAlignmentLeft;
    private ValleLia.Forms.Controls.FlatButton buttonAlignmentRight;
    private ValleLia.Forms.Controls.FlatButton buttonAlignmentCenter;
    private System.Windows.Forms.Label label2;
    private System.ComponentModel.Container components;

	#region VisualStudio が生成したコンポーネント デザイナーのコード
	/// <summary>
	/// デザイナーサポートに必要なメソッドです。このメソッドの内容を
	/// コード エディターで変更しないでください。
	/// </summary>
	private void InitializeComponent()
	{
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultilineCreatePanel));
        this.comboBoxRange = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.label1 = new System.Windows.Forms.Label();
        this.radioButtonEdge = new System.Windows.Forms.RadioButton();
        this.radioButtonCircle1 = new System.Windows.Forms.RadioButton();
        this.radioButtonCircle2 = new System.Windows.Forms.RadioButton();
        this.textBoxWithHeadlineRadius1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
        this.textBoxWithHeadlineRadius2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
        this.comboBoxNum = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
        this.label2 = new System.Windows.Forms.Label();
        this.buttonAlignmentRight = new ValleLia.Forms.Controls.FlatButton();
        this.buttonAlignmentCenter = new ValleLia.Forms.Controls.FlatButton();
        this.buttonAlignmentLeft = new ValleLia.Forms.Controls.FlatButton();
        this.SuspendLayout();
        // 
        // comboBoxRange
        // 
        resources.ApplyResources(this.comboBoxRange, "comboBoxRange");
        this.comboBoxRange.Name = "comboBoxRange";
        this.comboBoxRange.ValueType = ValleLia.Forms.Controls.ValueType.Int;
        this.comboBoxRange.TextChanged += new System.EventHandler(this.comboBoxRange_TextChanged);
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
        this.label1.Name = "label1";
        // 
        // radioButtonEdge
        // 
        resources.ApplyResources(this.radioButtonEdge, "radioButtonEdge");
        this.radioButtonEdge.Checked = true;
        this.radioButtonEdge.Name = "radioButtonEdge";
        this.radioButtonEdge.TabStop = true;
        this.radioButtonEdge.UseVisualStyleBackColor = true;
        this.radioButtonEdge.CheckedChanged += new System.EventHandler(this.radioButtonEdge_CheckedChanged);
        // 
        // radioButtonCircle1
        // 
        resources.ApplyResources(this.radioButtonCircle1, "radioButtonCircle1");
        this.radioButtonCircle1.Name = "radioButtonCircle1";
        this.radioButtonCircle1.UseVisualStyleBackColor = true;
        this.radioButtonCircle1.CheckedChanged += new System.EventHandler(this.radioButtonCircle1_CheckedChanged);
        // 
        // radioButtonCircle2
        // 
        resources.ApplyResources(this.radioButtonCircle2, "radioButtonCircle2");
        this.radioButtonCircle2.Name = "radioButtonCircle2";
        this.radioButtonCircle2.UseVisualStyleBackColor = true;
        this.radioButtonCircle2.CheckedChanged += new System.EventHandler(this.radioButtonCircle2_CheckedChanged);
        // 
        // textBoxWithHeadlineRadius1
        // 
        resources.ApplyResources(this.textBoxWithHeadlineRadius1, "textBoxWithHeadlineRadius1");
        this.textBoxWithHeadlineRadius1.Name = "textBoxWithHeadlineRadius1";
        this.textBoxWithHeadlineRadius1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        this.textBoxWithHeadlineRadius1.TextChanged += new System.EventHandler(this.textBoxWithHeadlineRadius1_TextChanged);
        // 
        // textBoxWithHeadlineRadius2
        // 
        resources.ApplyResources(this.textBoxWithHeadlineRadius2, "textBoxWithHeadlineRadius2");
        this.textBoxWithHeadlineRadius2.Name = "textBoxWithHeadlineRadius2";
        this.textBoxWithHeadlineRadius2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
        this.textBoxWithHeadlineRadius2.TextChanged += new System.EventHandler(this.textBoxWithHeadlineRadius2_TextChanged);
        // 
        // comboBoxNum
        // 
        resources.ApplyResources(this.comboBoxNum, "comboBoxNum");
        this.comboBoxNum.Name = "comboBoxNum";
        this.comboBoxNum.ValueType = ValleLia.Forms.Controls.ValueType.Int;
        this.comboBoxNum.TextChanged += new System.EventHandler(this.comboBoxNum_TextChanged);
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        // 
        // buttonAlignmentRight
        // 
        resources.ApplyResources(this.buttonAlignmentRight, "buttonAlignmentRight");
        this.buttonAlignmentRight.ButtonImageKey = "LineAlignRight";
        this.buttonAlignmentRight.Name = "buttonAlignmentRight";
        this.buttonAlignmentRight.ShowImage = true;
        this.buttonAlignmentRight.ShowText = false;
        this.buttonAlignmentRight.Click += new System.EventHandler(this.buttonAlignmentRight_Click);
        // 
        // buttonAlignmentCenter
        // 
        resources.ApplyResources(this.buttonAlignmentCenter, "buttonAlignmentCenter");
        this.buttonAlignmentCenter.ButtonImageKey = "LineAlignCenter";
        this.buttonAlignmentCenter.Name = "buttonAlignmentCenter";
        this.buttonAlignmentCenter.ShowImage = true;
        this.buttonAlignmentCenter.ShowText = false;
        this.buttonAlignmentCenter.Click += new System.EventHandler(this.buttonAlignmentCenter_Click);
        // 
        // buttonAlignmentLeft
        // 
        resources.ApplyResources(this.buttonAlignmentLeft, "buttonAlignmentLeft");
        this.buttonAlignmentLeft.ButtonImageKey = "LineAlignLeft";
        this.buttonAlignmentLeft.Name = "buttonAlignmentLeft";
        this.buttonAlignmentLeft.ShowImage = true;
        this.buttonAlignmentLeft.ShowText = false;
        this.buttonAlignmentLeft.Click += new System.EventHandler(this.buttonAlignmentLeft_Click);
        // 
        // MultilineCreatePanel
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.Controls.Add(this.label1);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.buttonAlignmentRight);
        this.Controls.Add(this.buttonAlignmentCenter);
        this.Controls.Add(this.buttonAlignmentLeft);
        this.Controls.Add(this.comboBoxNum);
        this.Controls.Add(this.comboBoxRange);
        this.Controls.Add(this.radioButtonEdge);
        this.Controls.Add(this.radioButtonCircle1);
        this.Controls.Add(this.textBoxWithHeadlineRadius2);
        this.Controls.Add(this.radioButtonCircle2);
        this.Controls.Add(this.textBoxWithHeadlineRadius1);
        this.Name = "MultilineCreatePanel";
        this.ResumeLayout(false);
        this.PerformLayout();

	}
	#endregion

}
}
