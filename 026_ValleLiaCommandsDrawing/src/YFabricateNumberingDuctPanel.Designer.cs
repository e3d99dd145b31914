namespace ValleLia.Commands.Drawing
{
	public partial class YFabricateNumberingDuctPanel
	{
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineName;
		private ValleLia.Forms.Controls.ValueBox numericUpDownNumber;
		private System.Windows.Forms.CheckBox checkBoxOverlap;
		private ValleLia.Forms.Controls.FlatButton buttonListUp;
		private ValleLia.Forms.Controls.FlatButton buttonPlus;
		private System.Windows.Forms.CheckBox checkBoxOverWrite;
		private System.ComponentModel.Container components;

		protected override void Dispose ( bool disposing )
		{
			if ( disposing )
			{
				if  ( components != null )
					components.Dispose ();
			}
			base.Dispose ( disposing );
		}

		private void InitializeComponent ( )
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager ( typeof ( YFabricateNumberingDuctPanel ) );
			this.comboBoxWithHeadlineName = new ValleLia.Forms.Controls.ValueBox ();
			this.numericUpDownNumber = new ValleLia.Forms.Controls.ValueBox ();
			this.checkBoxOverlap = new System.Windows.Forms.CheckBox ();
			this.buttonListUp = new ValleLia.Forms.Controls.FlatButton ();
			this.buttonPlus = new ValleLia.Forms.Controls.FlatButton ();
			this.checkBoxOverWrite = new System.Windows.Forms.CheckBox ();
			this.SuspendLayout ();
			resources.ApplyResources ( this.comboBoxWithHeadlineName, "comboBoxWithHeadlineName" );
			this.comboBoxWithHeadlineName.Name = "comboBoxWithHeadlineName";
			this.comboBoxWithHeadlineName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadlineName.ValueChanged += this.comboBoxWithHeadlineName_TextChanged;
			resources.ApplyResources ( this.numericUpDownNumber, "numericUpDownNumber" );
			this.numericUpDownNumber.Name = "numericUpDownNumber";
			this.numericUpDownNumber.Style = ValleLia.Forms.Controls.ValueBoxStyle.DownUp;
			this.numericUpDownNumber.UpDownMinimum = 1;
			this.numericUpDownNumber.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			resources.ApplyResources ( this.checkBoxOverlap, "checkBoxOverlap" );
			this.checkBoxOverlap.Name = "checkBoxOverlap";
			resources.ApplyResources ( this.buttonListUp, "buttonListUp" );
			this.buttonListUp.FlatStyle = false;
			this.buttonListUp.Name = "buttonListUp";
			this.buttonListUp.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonListUp.ButtonClick += this.buttonListUp_Click;
			resources.ApplyResources ( this.buttonPlus, "buttonPlus" );
			this.buttonPlus.FlatStyle = false;
			this.buttonPlus.Name = "buttonPlus";
			this.buttonPlus.ButtonClick += this.buttonPlus_Click;
			resources.ApplyResources ( this.checkBoxOverWrite, "checkBoxOverWrite" );
			this.checkBoxOverWrite.Name = "checkBoxOverWrite";
			resources.ApplyResources ( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add ( this.checkBoxOverWrite );
			this.Controls.Add ( this.buttonPlus );
			this.Controls.Add ( this.buttonListUp );
			this.Controls.Add ( this.checkBoxOverlap );
			this.Controls.Add ( this.numericUpDownNumber );
			this.Controls.Add ( this.comboBoxWithHeadlineName );
			this.Name = "YFabricateNumberingDuctPanel";
			this.ResumeLayout ( false );
			this.PerformLayout ();
		}

	}
}
