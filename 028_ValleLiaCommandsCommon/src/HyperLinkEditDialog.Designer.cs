namespace ValleLia.Commands.Common
{
	partial class HyperLinkEditDialog
	{
		private ValleLia.Forms.Controls.TextBoxWithHeadline nameTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline pathTextBox;
		private System.Windows.Forms.RadioButton relativeRadioButton;
		private System.Windows.Forms.RadioButton absoluteRadioButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.FlatButton browseButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.RadioButton otherRadioButton;
	}
}
