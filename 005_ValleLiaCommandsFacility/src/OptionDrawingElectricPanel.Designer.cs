namespace ValleLia.Commands.Facility
{
    partial class OptionDrawingElectricPanel
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

    /// <summary> 
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
			if (components != null) components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Facility.OptionDrawingElectricPanel));
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.textBoxShortestOthers = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxNormalOthers = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxShortestSchneider = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxNormalSchneider = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxShortestKyodokytec = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxNormalKyodokytec = new ValleLia.Forms.Controls.ValueBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.checkBoxEdit = new System.Windows.Forms.CheckBox();
			this.labelOthers = new System.Windows.Forms.Label();
			this.labelSchneider = new System.Windows.Forms.Label();
			this.labelKyodokytec = new System.Windows.Forms.Label();
			this.checkBoxCutlength = new System.Windows.Forms.CheckBox();
			this.groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox
			// 
			resources.ApplyResources(this.groupBox, "groupBox");
			this.groupBox.Controls.Add(this.textBoxShortestOthers);
			this.groupBox.Controls.Add(this.textBoxNormalOthers);
			this.groupBox.Controls.Add(this.textBoxShortestSchneider);
			this.groupBox.Controls.Add(this.textBoxNormalSchneider);
			this.groupBox.Controls.Add(this.textBoxShortestKyodokytec);
			this.groupBox.Controls.Add(this.textBoxNormalKyodokytec);
			this.groupBox.Controls.Add(this.label2);
			this.groupBox.Controls.Add(this.label1);
			this.groupBox.Controls.Add(this.checkBoxEdit);
			this.groupBox.Controls.Add(this.labelOthers);
			this.groupBox.Controls.Add(this.labelSchneider);
			this.groupBox.Controls.Add(this.labelKyodokytec);
			this.groupBox.Name = "groupBox";
			this.groupBox.TabStop = false;
			// 
			// textBoxShortestOthers
			// 
			resources.ApplyResources(this.textBoxShortestOthers, "textBoxShortestOthers");
			this.textBoxShortestOthers.BoxOnly = true;
			this.textBoxShortestOthers.Name = "textBoxShortestOthers";
			this.textBoxShortestOthers.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxNormalOthers
			// 
			resources.ApplyResources(this.textBoxNormalOthers, "textBoxNormalOthers");
			this.textBoxNormalOthers.BoxOnly = true;
			this.textBoxNormalOthers.Name = "textBoxNormalOthers";
			this.textBoxNormalOthers.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxShortestSchneider
			// 
			resources.ApplyResources(this.textBoxShortestSchneider, "textBoxShortestSchneider");
			this.textBoxShortestSchneider.BoxOnly = true;
			this.textBoxShortestSchneider.Name = "textBoxShortestSchneider";
			this.textBoxShortestSchneider.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxNormalSchneider
			// 
			resources.ApplyResources(this.textBoxNormalSchneider, "textBoxNormalSchneider");
			this.textBoxNormalSchneider.BoxOnly = true;
			this.textBoxNormalSchneider.Name = "textBoxNormalSchneider";
			this.textBoxNormalSchneider.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxShortestKyodokytec
			// 
			resources.ApplyResources(this.textBoxShortestKyodokytec, "textBoxShortestKyodokytec");
			this.textBoxShortestKyodokytec.BoxOnly = true;
			this.textBoxShortestKyodokytec.Name = "textBoxShortestKyodokytec";
			this.textBoxShortestKyodokytec.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxNormalKyodokytec
			// 
			resources.ApplyResources(this.textBoxNormalKyodokytec, "textBoxNormalKyodokytec");
			this.textBoxNormalKyodokytec.BoxOnly = true;
			this.textBoxNormalKyodokytec.Name = "textBoxNormalKyodokytec";
			this.textBoxNormalKyodokytec.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// checkBoxEdit
			// 
			resources.ApplyResources(this.checkBoxEdit, "checkBoxEdit");
			this.checkBoxEdit.Checked = true;
			this.checkBoxEdit.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxEdit.Name = "checkBoxEdit";
			this.checkBoxEdit.UseVisualStyleBackColor = true;
			// 
			// labelOthers
			// 
			resources.ApplyResources(this.labelOthers, "labelOthers");
			this.labelOthers.Name = "labelOthers";
			// 
			// labelSchneider
			// 
			resources.ApplyResources(this.labelSchneider, "labelSchneider");
			this.labelSchneider.Name = "labelSchneider";
			// 
			// labelKyodokytec
			// 
			resources.ApplyResources(this.labelKyodokytec, "labelKyodokytec");
			this.labelKyodokytec.Name = "labelKyodokytec";
			// 
			// checkBoxCutlength
			// 
			resources.ApplyResources(this.checkBoxCutlength, "checkBoxCutlength");
			this.checkBoxCutlength.Checked = true;
			this.checkBoxCutlength.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxCutlength.Name = "checkBoxCutlength";
			this.checkBoxCutlength.UseVisualStyleBackColor = true;
			this.checkBoxCutlength.CheckedChanged += new System.EventHandler(this.checkBoxCutlength_CheckedChanged);
			// 
			// OptionDrawingElectricPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxCutlength);
			this.Controls.Add(this.groupBox);
			this.Name = "OptionDrawingElectricPanel";
			this.groupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.GroupBox groupBox;
		private System.Windows.Forms.Label labelOthers;
		private System.Windows.Forms.Label labelSchneider;
		private System.Windows.Forms.Label labelKyodokytec;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox checkBoxEdit;
        private ValleLia.Forms.Controls.ValueBox textBoxShortestOthers;
        private ValleLia.Forms.Controls.ValueBox textBoxNormalOthers;
        private ValleLia.Forms.Controls.ValueBox textBoxShortestSchneider;
        private ValleLia.Forms.Controls.ValueBox textBoxNormalSchneider;
        private ValleLia.Forms.Controls.ValueBox textBoxShortestKyodokytec;
        private ValleLia.Forms.Controls.ValueBox textBoxNormalKyodokytec;
		private System.Windows.Forms.CheckBox checkBoxCutlength;
	}
}
