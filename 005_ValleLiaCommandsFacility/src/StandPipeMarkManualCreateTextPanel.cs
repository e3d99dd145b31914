using System;
using System.Windows.Forms;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The text child panel of StandPipeMarkManualCreate: the size text written with the mark.
	/// StandPipeMarkManualCreateContextPanel edits the same text.
	/// </summary>
	public class StandPipeMarkManualCreateTextPanel : FacilityChildPanel
	{
		private TextBox textBoxSize;

		public event EventHandler PanelChanged;

		public StandPipeMarkManualCreateTextPanel() : base("文字")
		{
			textBoxSize = AddText("サイズ");
			textBoxSize.TextChanged += (sender, e) => PanelChanged?.Invoke(this, EventArgs.Empty);
		}

		public string SizeString
		{
			get { return textBoxSize.Text; }
			set { textBoxSize.Text = value ?? ""; }
		}
	}
}
