namespace ValleLia.Commands.General
{
	partial class MeasureCreatePanelTypeLine
	{
		private System.Windows.Forms.RadioButton radioButtonV;
		private System.Windows.Forms.RadioButton radioButtonH;
		private System.Windows.Forms.RadioButton radioButtonTwo;
		private System.Windows.Forms.RadioButton radioButtonD;
		private ValleLia.Forms.Controls.FlatButton flatButtonDirection;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RadioButton radioButtonContinuous;
		private System.Windows.Forms.RadioButton radioButtonAuto;
		private System.Windows.Forms.RadioButton radioButton3D;
		private System.ComponentModel.Container components = null;

		private MeasureCreatePanelTypeLine contextRibbon;
		private bool is2dMode;
		private bool disableButton;

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureCreatePanelTypeLine));
			this.radioButtonV = new System.Windows.Forms.RadioButton();
			this.radioButtonH = new System.Windows.Forms.RadioButton();
			this.radioButtonTwo = new System.Windows.Forms.RadioButton();
			this.radioButtonD = new System.Windows.Forms.RadioButton();
			this.flatButtonDirection = new ValleLia.Forms.Controls.FlatButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.radioButton3D = new System.Windows.Forms.RadioButton();
			this.radioButtonAuto = new System.Windows.Forms.RadioButton();
			this.radioButtonContinuous = new System.Windows.Forms.RadioButton();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioButtonV
			// 
			resources.ApplyResources(this.radioButtonV, "radioButtonV");
			this.radioButtonV.Name = "radioButtonV";
			this.radioButtonV.UseVisualStyleBackColor = true;
			this.radioButtonV.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonH
			// 
			resources.ApplyResources(this.radioButtonH, "radioButtonH");
			this.radioButtonH.Name = "radioButtonH";
			this.radioButtonH.UseVisualStyleBackColor = true;
			this.radioButtonH.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonTwo
			// 
			resources.ApplyResources(this.radioButtonTwo, "radioButtonTwo");
			this.radioButtonTwo.Name = "radioButtonTwo";
			this.radioButtonTwo.UseVisualStyleBackColor = true;
			this.radioButtonTwo.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonD
			// 
			resources.ApplyResources(this.radioButtonD, "radioButtonD");
			this.radioButtonD.Name = "radioButtonD";
			this.radioButtonD.UseVisualStyleBackColor = true;
			this.radioButtonD.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// flatButtonDirection
			// 
			resources.ApplyResources(this.flatButtonDirection, "flatButtonDirection");
			this.flatButtonDirection.FlatStyle = false;
			this.flatButtonDirection.Name = "flatButtonDirection";
			this.flatButtonDirection.Vertical = true;
			this.flatButtonDirection.ButtonClick += new System.EventHandler(this.flatButtonDirection_ButtonClick);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.radioButton3D);
			this.panel1.Controls.Add(this.radioButtonAuto);
			this.panel1.Controls.Add(this.radioButtonContinuous);
			this.panel1.Controls.Add(this.radioButtonH);
			this.panel1.Controls.Add(this.radioButtonTwo);
			this.panel1.Controls.Add(this.flatButtonDirection);
			this.panel1.Controls.Add(this.radioButtonV);
			this.panel1.Controls.Add(this.radioButtonD);
			this.panel1.Name = "panel1";
			// 
			// radioButton3D
			// 
			resources.ApplyResources(this.radioButton3D, "radioButton3D");
			this.radioButton3D.Name = "radioButton3D";
			this.radioButton3D.UseVisualStyleBackColor = true;
			this.radioButton3D.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonAuto
			// 
			resources.ApplyResources(this.radioButtonAuto, "radioButtonAuto");
			this.radioButtonAuto.Name = "radioButtonAuto";
			this.radioButtonAuto.UseVisualStyleBackColor = true;
			this.radioButtonAuto.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonContinuous
			// 
			resources.ApplyResources(this.radioButtonContinuous, "radioButtonContinuous");
			this.radioButtonContinuous.Name = "radioButtonContinuous";
			this.radioButtonContinuous.UseVisualStyleBackColor = true;
			this.radioButtonContinuous.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// MeasureCreatePanelTypeLine
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.panel1);
			this.Name = "MeasureCreatePanelTypeLine";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// 利用可能なすべてのリソースをクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					this.components?.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
