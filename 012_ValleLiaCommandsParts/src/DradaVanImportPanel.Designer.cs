namespace ValleLia.Commands.Parts
{
	partial class DradaVanImportPanel
	{
		private System.ComponentModel.Container components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.radioButtonRefrigerant = new System.Windows.Forms.RadioButton();
			this.radioButtonReplacement = new System.Windows.Forms.RadioButton();
			this.radioButtonPlacement = new System.Windows.Forms.RadioButton();
			this.buttonStart = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			this.radioButtonRefrigerant.Location = new System.Drawing.Point(75, 22);
			this.radioButtonRefrigerant.Name = "radioButtonRefrigerant";
			this.radioButtonRefrigerant.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.radioButtonRefrigerant.Size = new System.Drawing.Size(90, 22);
			this.radioButtonRefrigerant.TabIndex = 7;
			this.radioButtonRefrigerant.TabStop = true;
			this.radioButtonRefrigerant.Text = "冷媒配管";
			this.radioButtonRefrigerant.UseVisualStyleBackColor = true;
			this.radioButtonRefrigerant.CheckedChanged += new System.EventHandler(this.RadioButtonRefrigerant_CheckedChanged);
			this.radioButtonReplacement.Location = new System.Drawing.Point(75, 44);
			this.radioButtonReplacement.Name = "radioButtonReplacement";
			this.radioButtonReplacement.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.radioButtonReplacement.Size = new System.Drawing.Size(90, 22);
			this.radioButtonReplacement.TabIndex = 6;
			this.radioButtonReplacement.TabStop = true;
			this.radioButtonReplacement.Text = "機器再選定";
			this.radioButtonReplacement.UseVisualStyleBackColor = true;
			this.radioButtonReplacement.Visible = false;
			this.radioButtonReplacement.CheckedChanged += new System.EventHandler(this.RadioButtonReplacement_CheckedChanged);
			this.radioButtonPlacement.Checked = true;
			this.radioButtonPlacement.Location = new System.Drawing.Point(75, 0);
			this.radioButtonPlacement.Name = "radioButtonPlacement";
			this.radioButtonPlacement.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.radioButtonPlacement.Size = new System.Drawing.Size(90, 22);
			this.radioButtonPlacement.TabIndex = 5;
			this.radioButtonPlacement.TabStop = true;
			this.radioButtonPlacement.Text = "機器配置";
			this.radioButtonPlacement.UseVisualStyleBackColor = true;
			this.radioButtonPlacement.CheckedChanged += new System.EventHandler(this.RadioButtonPlacement_CheckedChanged);
			this.buttonStart.ButtonImageKey = "Cmd.Operation.Enter";
			this.buttonStart.ButtonText = "開始する";
			this.buttonStart.FlatStyle = false;
			this.buttonStart.Location = new System.Drawing.Point(0, 0);
			this.buttonStart.Name = "buttonStart";
			this.buttonStart.ShowImage = true;
			this.buttonStart.Size = new System.Drawing.Size(75, 44);
			this.buttonStart.ButtonClick += new System.EventHandler(this.ButtonStart_ButtonClick);
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.radioButtonRefrigerant);
			this.Controls.Add(this.radioButtonReplacement);
			this.Controls.Add(this.radioButtonPlacement);
			this.Controls.Add(this.buttonStart);
			this.Name = "DradaVanImportPanel";
			this.Size = new System.Drawing.Size(165, 66);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.RadioButton radioButtonRefrigerant;
		private System.Windows.Forms.RadioButton radioButtonReplacement;
		private System.Windows.Forms.RadioButton radioButtonPlacement;
		private ValleLia.Forms.Controls.FlatButton buttonStart;
	}
}
