namespace ValleLia.Commands.Drawing
{
	public partial class YFabricateNumberingDuctTargetPanel
	{
		private System.Windows.Forms.RadioButton radioButtonOne;
		private System.Windows.Forms.RadioButton radioButtonArea;
		private System.Windows.Forms.RadioButton radioButtonAll;
		private ValleLia.Forms.Controls.FlatButton flatButtonMask;
		private System.ComponentModel.Container components;

		private void InitializeComponent ( )
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager ( typeof ( YFabricateNumberingDuctTargetPanel ) );
			this.radioButtonOne = new System.Windows.Forms.RadioButton ();
			this.radioButtonArea = new System.Windows.Forms.RadioButton ();
			this.radioButtonAll = new System.Windows.Forms.RadioButton ();
			this.flatButtonMask = new ValleLia.Forms.Controls.FlatButton ();
			this.SuspendLayout ();
			resources.ApplyResources ( this.radioButtonOne, "radioButtonOne" );
			this.radioButtonOne.Name = "radioButtonOne";
			this.radioButtonOne.TabStop = true;
			this.radioButtonOne.UseVisualStyleBackColor = true;
			this.radioButtonOne.CheckedChanged += this.radioButtonOne_CheckedChanged;
			resources.ApplyResources ( this.radioButtonArea, "radioButtonArea" );
			this.radioButtonArea.Name = "radioButtonArea";
			this.radioButtonArea.TabStop = true;
			this.radioButtonArea.UseVisualStyleBackColor = true;
			this.radioButtonArea.CheckedChanged += this.radioButtonOne_CheckedChanged;
			resources.ApplyResources ( this.radioButtonAll, "radioButtonAll" );
			this.radioButtonAll.Name = "radioButtonAll";
			this.radioButtonAll.TabStop = true;
			this.radioButtonAll.UseVisualStyleBackColor = true;
			this.radioButtonAll.CheckedChanged += this.radioButtonOne_CheckedChanged;
			resources.ApplyResources ( this.flatButtonMask, "flatButtonMask" );
			this.flatButtonMask.FlatStyle = false;
			this.flatButtonMask.Name = "flatButtonMask";
			this.flatButtonMask.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonMask.ButtonClick += this.flatButtonMask_ButtonClick;
			resources.ApplyResources ( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add ( this.flatButtonMask );
			this.Controls.Add ( this.radioButtonAll );
			this.Controls.Add ( this.radioButtonOne );
			this.Controls.Add ( this.radioButtonArea );
			this.Name = "YFabricateNumberingDuctTargetPanel";
			this.ResumeLayout ( false );
			this.PerformLayout ( );
		}

		protected override void Dispose ( bool disposing )
		{
			if ( disposing )
			{
				if  ( this.components != null )
					this.components.Dispose ();
			}
			base.Dispose ( disposing );
		}
	}
}
